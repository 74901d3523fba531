/*
 * A base wizard page that holds a view model, shows it as the control's data context and raises a
 * change notification when it is replaced. The constructor keeps the main-window handlers and sets
 * that window's help link and Next-button width as soon as a pane is created. PersistData swaps in
 * a new model through the Model setter, and the caption properties read from whichever model is
 * current.
 */
using System.ComponentModel;
using System.Windows.Controls;
using TELLERA.SyncManager.Console.Wizard.ViewModels;
using System;

namespace TELLERA.SyncManager.Console.Wizard
{
    public class WizardPane : UserControl, INotifyPropertyChanged
    {
        public IMainWindow MainWindow;

        /// <summary>
        /// Model data binding
        /// </summary>
        public BaseViewModel _model = new BaseViewModel();

        public WizardPane(IMainWindow mainUiHandlers)
        {
            // The handlers argument must not be null, because the next two calls go through it.
            MainWindow = mainUiHandlers;
            MainWindow.SetHelpLink(new Uri("http://help.example/?pageid=oneconnect_help#cshid=syncmanager"));
            MainWindow.ResetNextButtonWidth();
            
        }

        public BaseViewModel Model
        {
            get { return _model; }
            // Setting DataContext makes XAML bindings follow the new model. Only "Model" is
            // announced, so the caption properties raise no change of their own.
            set { _model = value; DataContext = value; OnPropertyChanged("Model"); }
        }

        /// <summary>The captions of the main window's Back and Next buttons: the model's.</summary>
        public string BackButtonText
        {
            get { return _model.BackText; }
        }

        public string NextButtonText
        {
            get { return _model.NextText; }
        }

        public void PersistData(BaseViewModel model)
        {
            Model = model;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list if a subscriber detaches in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
    }
}
