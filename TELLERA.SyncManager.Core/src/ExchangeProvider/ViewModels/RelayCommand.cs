namespace ExchangeProvider.ViewModels
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// A command that runs the action it is given; it can always run.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        public RelayCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
