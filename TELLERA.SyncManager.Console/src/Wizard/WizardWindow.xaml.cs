/*
 * Holds the wizard pane currently shown and raises PropertyChanged whenever it is replaced, so WPF
 * bindings to Wizard pick up the new pane.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace TELLERA.SyncManager.Console.Wizard
{
    public class WizardInfo : System.ComponentModel.INotifyPropertyChanged
    {
        private WizardPane wizard;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public WizardPane Wizard
        {
            get { return wizard; }
            set
            {
                wizard = value;
                // Fires even when the same pane is assigned again; the string must match the
                // property name or bindings won't refresh.
                this.OnPropertyChanged("Wizard");
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local keeps a concurrent last unsubscribe from nulling the handler
            // between the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                var e = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
    }
}
