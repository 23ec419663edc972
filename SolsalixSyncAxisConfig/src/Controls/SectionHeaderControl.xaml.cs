/*
 * Header control that exposes IsChecked, Command and Title as dependency properties. Its
 * constructor makes the control itself the DataContext of the Root element, so the XAML inside
 * Root binds to these properties. The control's own DataContext is left as it is, so it still
 * inherits from its parent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solsalix.SyncAxisConfig.Controls
{
    public partial class SectionHeaderControl
    {
        /// <summary>
        /// Defaults to false; the change callback does nothing.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool), typeof(SectionHeaderControl), new PropertyMetadata(false, (s, o) =>
            {
            }));

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
         "Command", typeof(ICommand), typeof(SectionHeaderControl), new PropertyMetadata(null, (s, o) =>
         {
         }));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
         "Title", typeof(string), typeof(SectionHeaderControl), new PropertyMetadata(null, (s, o) =>
         {
         }));
        
        public SectionHeaderControl()
        {
            InitializeComponent();
            // Set on Root and not on the control, so that outside bindings set on this control
            // still resolve against the inherited DataContext.
            Root.DataContext = this;
        }


        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }
}
