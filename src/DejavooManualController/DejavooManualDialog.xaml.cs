/*
 * Code-behind for a DevExpress window that hosts a CefSharp browser and hands the work to
 * DejavooManualViewModel. On load it stretches the browser and starts the view model's progress
 * flow. Close clicks are ignored while that flow reports progress.
 */
using CefSharp;
using CefSharp.Wpf;
using DevExpress.Xpf.Core;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Cymenia.Modules.DejavooManualController
{
    /// <summary>
    /// Interaction logic for DejavooManualDialog.xaml
    /// </summary>
    public partial class DejavooManualDialog : DXWindow
    {

        public DejavooManualDialog()
        {
            InitializeComponent();
            InitializeCefSharp();


        }

        private void InitializeCefSharp()
        {
            // CefSharp can be initialized only once per process, so later dialogs reuse the first
            // setup and its cache folder under local application data.
            if (!Cef.IsInitialized)
            {
                Cef.Initialize(new CefSettings
                {
                    CachePath = System.IO.Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                        "CefSharp\\Cache"
                    )
                });
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as DejavooManualViewModel;
            if (viewModel.DisplayProgress)
            return;
         
            Close();
        }

        private void CreateBrowser()
        {
            Browser.HorizontalAlignment = HorizontalAlignment.Stretch;
            Browser.VerticalAlignment = VerticalAlignment.Stretch;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CreateBrowser();
            
            var viewModel = DataContext as DejavooManualViewModel;
            // Starts the external work once the window is shown; its completion callback closes
            // this window through the view model.
            viewModel.OnProgress("");
        }
    }
}
