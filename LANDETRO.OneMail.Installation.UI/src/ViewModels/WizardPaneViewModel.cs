using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LANDETRO.OneMail.Installation.UI.ViewModels
{
    /// <summary>
    /// Base of the panes' view models: the captions of the window's buttons and change
    /// notification for the bindings.
    /// </summary>
    public class WizardPaneViewModel : INotifyPropertyChanged
    {
        private string _nextText = "Next";
        private string _backText = "Back";
        private bool _nextButtonEnabled = true;

        public string NextText { get { return _nextText; } set { Set(ref _nextText, value); } }
        public string BackText { get { return _backText; } set { Set(ref _backText, value); } }
        public bool NextButtonEnabled { get { return _nextButtonEnabled; } set { Set(ref _nextButtonEnabled, value); } }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
