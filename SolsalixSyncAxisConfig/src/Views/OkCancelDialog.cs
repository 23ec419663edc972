/*
 * Dialog window whose confirm handler closes it with a true result, unless a chart view model was
 * given through SetChart and reports invalid data; then its error text is shown and the window
 * stays open.
 */
using System.Windows;
using Solsalix.SyncAxisConfig.ViewModels;

namespace Solsalix.SyncAxisConfig.Views
{
  /// <summary>
  /// Interaction logic for OkCancelDialog.xaml
  /// </summary>
  public partial class OkCancelDialog : Window
  {
    private ChartViewModel _chartViewModel;

    public OkCancelDialog()
    {
      InitializeComponent();
    }

    public void SetChart(ChartViewModel cvm)
    {
      _chartViewModel = cvm;
    }

    /// <summary>
    /// Without a chart view model there is nothing to check, so the dialog always confirms.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
      if (_chartViewModel != null)
      {
        if (_chartViewModel.IsValid == false)
        {
          MessageBox.Show(_chartViewModel.ErrorText, "Invalid Data", MessageBoxButton.OK, MessageBoxImage.Hand);
          return;
        }
        else
        {
          DialogResult = true;
        }
      }
      else
      {
        DialogResult = true;
      }
    }
  }
}
