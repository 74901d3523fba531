/*
 * Formats an EWS extended property definition as one readable line, listing each identifying field
 * and printing {nothing} for any nullable field that is null.
 */
namespace TELLERA.EWS.Common
{
	using Microsoft.Exchange.WebServices.Data;
    using System;

	public static class ExtendedPropertyExtension
    {
		public static string ToDetailString(this ExtendedPropertyDefinition extProp)
		{
			string description = "Extended Property[Id='{0}', Name='{1}', MapiType='{2}', PropertySetId='{3}', PropertySet='{4}', Tag='{5}', Type='{6}']";
			// Id prints as four hex digits and Tag as eight, each after 0x, so a Tag of 0x3A17
			// prints 0x00003A17; Name and MapiType go in as they are, and a null Name leaves an
			// empty field.
			return string.Format(description,
								 extProp.Id == null ? "{nothing}" : "0x" + ((int)extProp.Id).ToString("X4"),
								 extProp.Name,
								 extProp.MapiType,
								 extProp.PropertySetId == null ? "{nothing}" : extProp.PropertySetId.ToString(),
								 extProp.PropertySet == null ? "{nothing}" : extProp.PropertySet.ToString(),
								 extProp.Tag == null ? "{nothing}" : "0x" + ((int)extProp.Tag).ToString("X8"),
								 extProp.Type == null ? "{nothing}" : extProp.Type.Name);
		}
	}
}
