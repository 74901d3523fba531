namespace TELLERA.SyncManager.Console.Wizard.ViewModels
{
    #region Using Directives

    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using TELLERA.Components.Utils;

    #endregion Using Directives

    /// <summary>
    ///   Base View Model to the Sync Manager Wizard.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        #region Public Events

        /// <summary>
        ///   Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Fields

        /// <summary>
        ///   The back button caption
        /// </summary>
        public string Back = "Back";

        /// <summary>
        ///   The back button enabled field.
        /// </summary>
        private bool backEnabled = true;

        /// <summary>
        ///   The next button caption
        /// </summary>
        private string next = "Next";

        /// <summary>
        ///   The next button enabled field.
        /// </summary>
        private bool nextEnabled = true;

        #endregion Fields

        #region Properties

        /// <summary>
        ///   Gets or sets the next text.
        /// </summary>
        /// <value>The next text.</value>
        public string NextText
        {
            get { return this.next; }
            // Unlike the enabled flags, the caption setters raise no change notice, so a bound
            // caption shows a new value only when the binding reads it again.
            set { this.next = value; }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether [next button enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [next button enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool NextButtonEnabled
        {
            get { return this.nextEnabled; }

            set
            {
                this.nextEnabled = value;
                // Raised on every set, even when the value is unchanged. The string must match the
                // property name exactly, or bound controls will not refresh.
                this.OnPropertyChanged("NextButtonEnabled");
            }
        }

        /// <summary>
        ///   Gets or sets the back text.
        /// </summary>
        /// <value>The back text.</value>
        public string BackText
        {
            // Shares the public Back field, so writing either one changes the other.
            get { return this.Back; }
            set { this.Back = value; }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether [back button enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [back button enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool BackButtonEnabled
        {
            get { return this.backEnabled; }

            set
            {
                this.backEnabled = value;
                // Same rule as NextButtonEnabled: raised on every set, and the name must match.
                this.OnPropertyChanged("BackButtonEnabled");
            }
        }

        /// <summary>
        ///   Gets the Full Brand Name of the product.
        /// </summary>
        /// <value>The product brand full name.</value>
        public string BrandProductName
        {
            // Not cached; each read calls the Brander again.
            get { return Brander.GetBrandFullProductName(); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        ///   Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copy the delegate to a local first, so a subscriber removing itself between the null
            // check and the call cannot leave a null to invoke. With no subscribers, nothing is
            // raised.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Methods
    }
}
