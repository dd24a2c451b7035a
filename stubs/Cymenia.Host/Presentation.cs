// Stand-in for the Cymenia POS host program (presentation part): a plain stand-in with only
// the members that the plug-in calls.
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Cymenia.Presentation.Common
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace Cymenia.Presentation.Common.Commands
{
    public interface ICaptionCommand : ICommand
    {
        string Caption { get; }
    }

    public class CaptionCommand<T> : ICaptionCommand
    {
        private readonly Action<T> _execute;

        public CaptionCommand(string caption, Action<T> execute)
        {
            Caption = caption;
            _execute = execute;
        }

        public string Caption { get; }

#pragma warning disable CS0067 // the command can always run
        public event EventHandler CanExecuteChanged;
#pragma warning restore CS0067

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
