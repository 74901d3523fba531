/*
 * Configures log4net from the registry value named by the constant below, for the executing
 * assembly, and reports failure to the event viewer instead of throwing.
 */
namespace TELLERA.ManagedSinks
{
	using System;
	using System.Reflection;

	using TELLERA.Components.Logging;

	public static class LogInitializer
	{
		#region Constant

		public const string VALUTBOX_REGISTRY_LOGGING_VALUE_KEY = "TELLERAStoreDriver";

		#endregion
 
		public static void Initialize()
		{
			try
			{
				// A false return and an exception both only get reported.
				if (!InitializeLog4Net.InitializeFromRegistry(LogInitializer.VALUTBOX_REGISTRY_LOGGING_VALUE_KEY, Assembly.GetExecutingAssembly()))
				{
					LoggingComponent.LogToEventViewer("StoreDriver LogInitializer failed to initialize");
				}
			}
			catch (Exception e)
			{
				LoggingComponent.LogToEventViewer("StoreDriver Startup LogInitializer error." + e.ToString());
			}
		}
	}
}
