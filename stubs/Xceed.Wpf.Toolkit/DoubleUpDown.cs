// Stand-in for the DoubleUpDown of the Xceed Extended WPF Toolkit (XAML namespace
// http://schemas.xceed.com/wpf/xaml/toolkit), which is not served here. A text box for a number:
// typing a number sets Value, and every change of Value raises ValueChanged.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class DoubleUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double?), typeof(DoubleUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(DoubleUpDown));

        private bool _settingText;
        private bool _fromUser;

        public double? Value { get { return (double?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            double value;
            if (!_settingText && double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) && value != Value)
            {
                _settingText = true;
                SetValueByUser(value);
                _settingText = false;
            }
        }

        private void SetValueByUser(double value)
        {
            _fromUser = true;
            SetCurrentValue(ValueProperty, value);
            _fromUser = false;
        }

        /// <summary>
        /// A value typed by the user reaches a bound source before ValueChanged is raised, so
        /// handlers read the new value there too.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DoubleUpDown box = (DoubleUpDown)d;
            if (box._fromUser)
            {
                BindingOperations.GetBindingExpression(box, ValueProperty)?.UpdateSource();
            }
            if (!box._settingText)
            {
                box._settingText = true;
                box.Text = e.NewValue == null ? "" : ((double)e.NewValue).ToString(CultureInfo.CurrentCulture);
                box._settingText = false;
            }
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }
    }
}
