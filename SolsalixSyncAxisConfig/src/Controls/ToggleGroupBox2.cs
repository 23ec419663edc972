/*
 * A GroupBox whose IsChecked flag shows or collapses its frame: unchecked sets Padding, Margin and
 * border to zero, and checked restores the first Padding and Margin ever assigned plus a 1-unit
 * border. OnPropertyChanged records those first values, and the IsChecked callback switches
 * between them and zero. OnApplyTemplate sets the border and moves the box's ToolTip onto the
 * header presenter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Solsalix.SyncAxisConfig.Controls
{
    public class ToggleGroupBox2 : GroupBox
    {
        /// <summary>
        /// First Padding value seen by OnPropertyChanged; it stays null until then and is never
        /// overwritten afterwards, so later zeroing leaves it intact.
        /// </summary>
        private Thickness? padding;
        private Thickness? margin;
        /// <summary>
        /// On false this writes zero Padding and Margin; on true it writes back the recorded
        /// values, skipping any still null, so an unrecorded one keeps its current value.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(ToggleGroupBox2), new PropertyMetadata(false, (s, o) =>
        {
            ToggleGroupBox2 groupBox = s as ToggleGroupBox2;
            if (groupBox != null)
            {
                bool newValue = (bool)o.NewValue;
                if (!newValue)
                {
                    groupBox.Padding = new Thickness(0, 0, 0, 0);
                    groupBox.Margin = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    if (groupBox.padding != null)
                    {
                        groupBox.Padding = groupBox.padding.Value;
                    }
                    if (groupBox.margin != null)
                    {
                        groupBox.Margin = groupBox.margin.Value;
                    }
                }

                groupBox.BorderThickness = newValue ? new Thickness(1) : default(Thickness);
            }
        }));

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only the first change of each property is kept; if that first change is the zero
            // written on uncheck, zero becomes the value restored on check.
            if (padding == null && e.Property.Name == "Padding")
            {
                padding = (Thickness)e.NewValue;
            }

            if (margin == null && e.Property.Name == "Margin")
            {
                margin = (Thickness)e.NewValue;
            }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            if (margin != null)
            {
                this.Margin = default(Thickness);
            }

            if (padding != null)
            {
                this.Padding = default(Thickness);
            }

            this.BorderThickness = IsChecked ? new Thickness(1) : default(Thickness);
            base.OnApplyTemplate();
            SetHeaderToolTip(this);
        }

        private void SetHeaderToolTip(FrameworkElement element)
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            // Depth-first search that stops once ToolTip is null, so only the first Header
            // presenter found receives it.
            for (int i = 0; i < count && ToolTip != null; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var contentPresenter = child as ContentPresenter;
                if (contentPresenter != null && contentPresenter.ContentSource == "Header")
                {
                    contentPresenter.ToolTip = ToolTip;
                    ToolTip = null;
                }
                else if (child is FrameworkElement)
                {
                    SetHeaderToolTip(child as FrameworkElement);
                }
            }
        }
    }
}
