/*
 * Keeps one authentication token in a hidden, folder-associated message in the mailbox Inbox, read
 * and written through Exchange Web Services. The constructor binds the Inbox once, and each lookup
 * searches it for the message by message class, hidden flag, subject and presence of the token
 * property. StoreToken creates that message on first use and saves it before writing the token in
 * a separate update. HasToken loads only the token property to test it.
 */
using System;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using TELLERA.Components.Synchronization;
using static TELLERA.EWS.TelleraExtendedProperties;

namespace TELLERA.EWS.Synchronization
{
	public class EWSAuthTokenStore : IAuthTokenStore, IDisposable
	{
	  #region Constants and Fields
		internal const string MESSAGE_CLASS_INTERNAL = "IPC.DalroNex.ExtensionInternal";

		/// <summary>
		/// The message subject used for the auth token message
		/// </summary>
		private const string TOKEN_MESSAGE_SUBJECT = "Authentication";

		/// <summary>
		/// The Inbox folder
		/// </summary>
		private Folder _folder;

		/// <summary>
		/// The Exchange service object
		/// </summary>
		private ExchangeService _service;

		// To detect redundant calls
    private bool _isDisposed;
    #endregion

		#region Construction and Finalizer
		#region Public Methods
    public EWSAuthTokenStore(ExchangeService exchangeService)
    {
      _service = exchangeService;

      // Binding requests the Inbox from the server here, so construction needs a working
      // connection.
      _folder = Folder.Bind(_service, WellKnownFolderName.Inbox);
    }
    #endregion

		#region IDisposable Implementation
		#region Public Methods
    // This code added to correctly implement the disposable pattern.
    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }
    #endregion

		#region Methods
    protected virtual void Dispose(bool isDisposing)
    {
      if (_isDisposed)
        return;

      if (isDisposing)
      {
        _service = null;
        _folder = null;
      }

      _isDisposed = true;
    }

    ~EWSAuthTokenStore()
    {
      Dispose(false);
    }
    #endregion

		#endregion
		#endregion

		#region IAuthTokenStore Implementation
  #region Public Methods
    public bool HasToken()
    {
      var results = FindAuthMessage();

      if (results == null)
        return false;

      // The found item is loaded again with only the token property so that its value can be read.
      results.Load(new PropertySet(AuthTokenProperties.AUTH_TOKEN));

      string token;
      results.TryGetProperty(AuthTokenProperties.AUTH_TOKEN, out token);

      // A message that exists but holds an empty token counts as having no token.
      return !string.IsNullOrEmpty(token);
    }

    public void StoreToken(string authToken)
    {
      Item emailMessage = FindAuthMessage();

      if (emailMessage == null)
      {
        // Associated messages live in the folder's hidden contents, which is where FindAuthMessage
        // searches.
        EmailMessage message = new EmailMessage(_service)
        {
          IsAssociated = true
        };
        message.SafelySetExtendedProperty(ExtendedProperties.PR_SUBJECT, TOKEN_MESSAGE_SUBJECT);
        message.SafelySetExtendedProperty(ExtendedProperties.PR_MESSAGE_CLASS, MESSAGE_CLASS_INTERNAL);
        message.SafelySetExtendedProperty(ExtendedProperties.PR_ATTR_HIDDEN, true);
        // The message must exist on the server before WriteTokenToAuthMessage can call Update on
        // it.
        message.Save(WellKnownFolderName.Inbox);
        emailMessage = message;
      }

      WriteTokenToAuthMessage(emailMessage, authToken);
    }
    #endregion

		#region Methods
    private void WriteTokenToAuthMessage(Item item, string authToken)
    {
      item.SafelySetExtendedProperty(AuthTokenProperties.AUTH_TOKEN, authToken);
      // AlwaysOverwrite replaces the stored value even if the item changed on the server since it
      // was read.
      item.Update(ConflictResolutionMode.AlwaysOverwrite);
    }

    private Item FindAuthMessage()
    {
      // With a page size of one, at most one matching message is returned and any others are
      // ignored.
      ItemView view = new ItemView(1)
                        {
                          Traversal = ItemTraversal.Associated
                        };

      // Because of the Exists condition, a message without the token property does not match, so
      // only messages that a token was written to are found.
      SearchFilter.SearchFilterCollection filter = new SearchFilter.SearchFilterCollection(
        LogicalOperator.And,
        new SearchFilter.IsEqualTo(ExtendedProperties.PR_MESSAGE_CLASS, MESSAGE_CLASS_INTERNAL),
        new SearchFilter.IsEqualTo(ExtendedProperties.PR_ATTR_HIDDEN, true),
        new SearchFilter.IsEqualTo(ExtendedProperties.PR_SUBJECT, TOKEN_MESSAGE_SUBJECT),
        new SearchFilter.Exists(AuthTokenProperties.AUTH_TOKEN)
        );

      var results = _folder.FindItems(filter, view);

      var message = results.FirstOrDefault<Item>();

			if (message == null)
				return null;

      return message;
    }
    #endregion
		#endregion
	}
}
