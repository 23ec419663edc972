/*
 * GroupBox that, while IsChecked is false, sets padding, margin and border to zero. When it
 * becomes true, it restores the padding and margin first recorded and sets a border of 1.
 * OnPropertyChanged records those first values. OnApplyTemplate applies the unchecked state to the
 * initial default, and moves the box's ToolTip onto its header presenter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Solsalix.SyncAxisConfig.Controls
{
    /// <summary>
    /// GroupBox whose border, padding and margin collapse when it is not checked.
    /// </summary>
    public class ToggleGroupBox : GroupBox
    {
        /// <summary>
        /// The default false raises no callback, so OnApplyTemplate applies the collapsed state to
        /// a box that starts unchecked.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool), typeof(ToggleGroupBox),
            new PropertyMetadata(false, (s, o) =>
            {
                var tgb = s as ToggleGroupBox;
                if (tgb != null)
                {
                    if ((bool)o.NewValue == false)
                    {
                        tgb.Padding = new Thickness(0, 0, 0, 0);
                        tgb.Margin = new Thickness(0, 0, 0, 0);
                    }
                    else
                    {
                        // With nothing recorded, the zero written when unchecking stays in place.
                        if (tgb.padding.HasValue)
                        {
                            tgb.Padding = tgb.padding.Value;
                        }
                        if (tgb.margin.HasValue)
                        {
                            tgb.Margin = tgb.margin.Value;
                        }
                    }
                    tgb.BorderThickness = (bool)o.NewValue == false ? new Thickness(0) : new Thickness(1);
                }
            }
        ));

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        
        /// <summary>
        /// Null until the first Padding or Margin change. Only that first value is kept, even when
        /// it is the zero written by unchecking.
        /// </summary>
        private Thickness? padding = null;
        private Thickness? margin = null;

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // The property is matched by name, and every later change is ignored once a value is
            // stored.
            if (!padding.HasValue && e.Property.Name == "Padding")
            {
                padding = (Thickness)e.NewValue;
            }

            if (!margin.HasValue && e.Property.Name == "Margin")
            {
                margin = (Thickness)e.NewValue;
            }
        }

        public override void OnApplyTemplate()
        {
            // Only acts when a margin was recorded; otherwise the margin stays at its default.
            if (margin.HasValue && !IsChecked)
            {
                this.Margin = new Thickness(0);
            }

            if (padding.HasValue && !IsChecked)
            {
                this.Padding = new Thickness(0);
            }

            BorderThickness = IsChecked ? new Thickness(1) : new Thickness(0);

            base.OnApplyTemplate();

            // Runs after base.OnApplyTemplate so that the template's visual children exist to be
            // searched.
            SetHeaderToolTip(this);
        }

        private void SetHeaderToolTip(FrameworkElement element)
        {
            var childrenCount = VisualTreeHelper.GetChildrenCount(element);

            // The search is depth-first and stops as soon as ToolTip is null, so only the first
            // Header presenter found receives it.
            for (var i = 0; i < childrenCount && this.ToolTip != null; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var presenter = child as ContentPresenter;

                if (presenter != null && presenter.ContentSource == "Header")
                {
                    presenter.ToolTip = this.ToolTip;
                    // Cleared so the tooltip appears over the header only, and not over the whole
                    // box.
                    this.ToolTip = null;
                }
                else if (child is FrameworkElement)
                {
                    SetHeaderToolTip(child as FrameworkElement);
                }
            }
        }

    }
}
