/*
 * Renders an email's subject, then one line per extended property. Each line uses the property
 * definition's own ToDetailString and shows {nothing} for a null value.
 */
using System.Text;

using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Common
{
    public static class EmailMessageExtension
    {
        public static string ToDetailString(this EmailMessage emailMessage)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("EmailMessage subject='{0}', ExtendedProperties:\r\n", emailMessage.Subject);
            foreach (var property in emailMessage.ExtendedProperties)
            {
                sb.AppendFormat("{0} has value '{1}'\r\n", property.PropertyDefinition.ToDetailString(), property.Value ?? "{nothing}");
            }
            return sb.ToString();
        }
    }
}
