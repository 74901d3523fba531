/*
 * Exposes a mail server's name and its version as a System.Version.
 */
using System;

namespace TELLERA.Components.Mail
{
    public interface IMailServerAttribute
    {
        string ServerName { get; }
        Version ServerVersion { get; }
    }
}
