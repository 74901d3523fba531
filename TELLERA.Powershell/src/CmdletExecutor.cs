/*
 * Runs a single PowerShell command with optional named parameters and positional arguments, either
 * on one runspace or on a runspace pool, and returns its output objects. Both core overloads
 * follow the same order: build the command, render a text form for the debug log, attach the
 * runspace or pool, invoke, then inspect the error stream. A third overload takes its parameters
 * from an IPowershellArgs object. Every failure, including the one raised for non-terminating
 * errors, is logged with the command name and rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using log4net;

namespace TELLERA.Powershell
{
    public class CmdletExecutor
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof (CmdletExecutor));

        /// <summary>
        /// The runspace belongs to the caller. It is opened here if still in BeforeOpen but never
        /// closed by this method, so later calls reuse it; a runspace in any other state is used as
        /// is.
        /// </summary>
        public PSDataCollection<PSObject> ExecuteCmdlet(Runspace runspace, string powershellCmdName, IDictionary<string, object> parameters = null, IList<object> arguments = null, bool throwOnNonTerminatingErrors = true)
        {
            _logger.Debug("Going to execute cmdlet: " + powershellCmdName);
            try
            {
                // The using block disposes the PowerShell instance on every path, including the
                // rethrow below.
                using (var powershell = PowerShell.Create())
                {
                    powershell.AddCommand(powershellCmdName);
                    AddParametersAndArgumentsToPowershell(powershell, parameters, arguments);
                    string paramsAndArgs = powershellCmdName + GetParameterValuesInString(parameters) + GetArgumentValuesInString(arguments);

                    if (runspace.RunspaceStateInfo.State == RunspaceState.BeforeOpen)
                    {
                        runspace.Open();
                    }
                    powershell.Runspace = runspace;
                    // Calling EndInvoke right after BeginInvoke blocks until the command finishes,
                    // so the call behaves synchronously for the caller.
                    IAsyncResult returnedResult = powershell.BeginInvoke();
                    _logger.Debug("Started to asynchronously executing: " + paramsAndArgs);
                    var results = powershell.EndInvoke(returnedResult);
                    // Errors are inspected only after EndInvoke returns. A
                    // CmdletInvocationException raised there lands in the catch below, so the
                    // failure is logged both per error record and once more with the command name.
                    CheckPowershellNonTerminatingError(powershell, throwOnNonTerminatingErrors);
                    _logger.Debug("Completed asynchronously executed: " + paramsAndArgs);
                    return results;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to execute cmdlet: " + powershellCmdName, ex);
                // A bare throw keeps the original stack trace, so callers see the real cause after
                // it has been logged.
                throw;
            }
        }

       public PSDataCollection<PSObject> ExecuteCmdlet(RunspacePool runspacePool, string powershellCmdName, IDictionary<string, object> parameters = null, IList<object> arguments = null, bool throwOnNonTerminatingErrors = true)
        {
            _logger.Debug("Going to execute cmdlet: " + powershellCmdName);
            try
            {
                using (var powershell = PowerShell.Create())
                {
                    powershell.AddCommand(powershellCmdName);
                    AddParametersAndArgumentsToPowershell(powershell, parameters, arguments);

                    string paramsAndArgs = powershellCmdName + GetParameterValuesInString(parameters) + GetArgumentValuesInString(arguments);

                    // Unlike the single-runspace overload, nothing here checks or opens the pool
                    // before invoking.
                    powershell.RunspacePool = runspacePool;
                    IAsyncResult returnedResult = powershell.BeginInvoke();
                    _logger.Debug("Started to asynchronously executing: " + paramsAndArgs);
                    var results = powershell.EndInvoke(returnedResult);    
                    CheckPowershellNonTerminatingError(powershell, throwOnNonTerminatingErrors);
                    _logger.Debug("Completed asynchronously executing: " + paramsAndArgs);
                    return results;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Unable to execute cmdlet " + powershellCmdName, ex);
                throw;
            }
       }
        /// <summary>
        /// Forwards args.GetParameters() as the parameter map with no positional arguments. In this
        /// signature the command name comes after args, unlike the overload it calls.
        /// </summary>
        public PSDataCollection<PSObject> ExecuteCmdlet(RunspacePool runspacePool, IPowershellArgs args, string powershellCmdName, bool throwOnNonTerminatingErrors = true)
        {
            return ExecuteCmdlet(runspacePool, powershellCmdName, args.GetParameters(), null, throwOnNonTerminatingErrors);
        }

       private void CheckPowershellNonTerminatingError(PowerShell powershell, bool throwOnNonTerminatingErrors = true)
       {
           if (powershell == null)
           {
               return;
           }
           // Each error record is logged before deciding whether to throw, so all of them reach
           // the log even though the exception carries only a generic message.
           if (powershell.Streams.Error.Count > 0)
           {
               foreach (ErrorRecord errorRecord in powershell.Streams.Error)
               {
                   _logger.Error("Received a non terminating error.", errorRecord.Exception);
               }
               // With the flag off, errors are only logged and the caller still receives whatever
               // output the command produced.
               if (throwOnNonTerminatingErrors)
               {
                   throw new CmdletInvocationException("Detected non terminating error(s) in the Powershell Streams.");
               }
           }
       }
        /// <summary>
        /// Named parameters are added first, in the dictionary's enumeration order, and positional
        /// arguments are then appended in list order.
        /// </summary>
        private void AddParametersAndArgumentsToPowershell(PowerShell powershell, IDictionary<string, object> parameters = null, IList<object> arguments = null)
        {
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    powershell.AddParameter(parameter.Key, parameter.Value);
                }
            }
            if (arguments != null)
            {
                foreach (var argument in arguments)
                {
                    powershell.AddArgument(argument);
                }
            }
        }

        /// <summary>
        /// Builds log text only, not the command. Example: {"Identity": "g1", "StartDate": "x"}
        /// gives " -Identity g1 -StartDate \"x\"". Only the StartDate and EndDate keys, matched
        /// case-insensitively, are quoted, and a null value renders as nothing.
        /// </summary>
        private string GetParameterValuesInString(IDictionary<string, object> parameters = null)
        {
            var result = string.Empty;
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    result += " ";
                    bool addDoubleQuotes = false;
                    if (parameter.Key.Equals("StartDate", StringComparison.InvariantCultureIgnoreCase) || parameter.Key.Equals("EndDate", StringComparison.InvariantCultureIgnoreCase))
                    {
                        addDoubleQuotes = true;
                    }
                    result += ("-" + parameter.Key + " " + (addDoubleQuotes ? "\"" : string.Empty) + parameter.Value + (addDoubleQuotes ? "\"" : string.Empty));
                }
            }
            return result;
        }

        /// <summary>
        /// Each argument is rendered after a leading space by string concatenation, so a null
        /// argument yields just the space.
        /// </summary>
        private string GetArgumentValuesInString(IList<object> arguments = null)
        {
            var result = string.Empty;
            if (arguments != null)
            {
                foreach (var argument in arguments)
                {
                    result += " ";
                    result += argument;
                }
            }
            return result;
        }
    }
}
