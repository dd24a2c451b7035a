/*
 * Holds the dialog's bindable progress state and the callbacks that connect it to outside code.
 * The owner sets ExternalMethod, CloseDialog and Cancel. OnProgress runs ExternalMethod and passes
 * it a completion action that clears the progress flag and closes the dialog.
 */
using System;
using CefSharp.Wpf;
using Cymenia.Presentation.Common;
using Cymenia.Presentation.Common.Commands;

namespace Cymenia.Modules.DejavooManualController
{
    class DejavooManualViewModel : ObservableObject
    {
        private bool _displayProgress;
        private string _progressMessage;
        public ChromiumWebBrowser Browser { get; set; }
        public bool DisplayProgress
        {
            get { return _displayProgress; }
            set { _displayProgress = value; RaisePropertyChanged("DisplayProgress"); }
        }

        public string ProgressMessage
        {
            get => _progressMessage;
            set
            {
                _progressMessage = value;
                RaisePropertyChanged("ProgressMessage");
            }


        }

        public Action<Action> ExternalMethod { get; internal set; }


        public Action Cancel { get; set; }

        public Action CloseDialog { get; internal set; }

        // thread safe bir şekilde günceller
        public void UpdateProgress(string message)
        {
            // Setting the property through the application dispatcher lets worker threads update
            // the bound message; Invoke blocks the caller until the UI thread has applied it.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                ProgressMessage = message;
            });
        }

        public void OnProgress(string obj)
        {
            // Guards against re-entry: while a run is in progress, further calls return at once
            // and the dialog's close button does nothing.
            if (DisplayProgress)
                return;
            DisplayProgress = true;
            ExternalMethod?.Invoke(() =>
            {

                DisplayProgress = false;
                CloseDialog();

            });

        }

        public ICaptionCommand CancelCommand { get; private set; }

        public DejavooManualViewModel()
        {

            CancelCommand = new CaptionCommand<string>("Cancel", OnCancel);

        }



        private void OnCancel(string obj)
        {
            Cancel?.Invoke();
        }


    }
}
