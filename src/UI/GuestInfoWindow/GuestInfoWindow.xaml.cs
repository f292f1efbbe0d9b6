/*
 * Sets a new GuestInfoViewModel, built from the optional existing guest data, as the DataContext
 * of the XAML dialog. ViewModel casts it back so callers can read the result after the dialog
 * closes.
 */
using System.Windows;
using System.Windows.Controls;
using Resto.Front.Api.MivoFen.Services;
using Resto.Front.Api.MivoFen.Services.GuestInfo;

namespace Resto.Front.Api.MivoFen.UI.GuestInfoWindow
{
    /// <summary>
    /// Interaction logic for GuestInfoWindow.xaml
    /// </summary>
    internal partial class GuestInfoWindow : Window
    {
        public GuestInfoWindow(GuestData existing = null)
        {
            InitializeComponent();
            DataContext = new GuestInfoViewModel(existing);
        }
        
        public GuestInfoViewModel ViewModel => (GuestInfoViewModel)DataContext;

        private void OnActionButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
