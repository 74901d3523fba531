using System;

namespace TELLERA.Utils.Registry.Serialization
{

	///<summary>Attribute used to mark a field or property as included in
	///serialization or deserialization to and from the registry.  <br/>By default, fields
	///and properties will be included. The name given to a serialized field or property in
	///the registry will be the same as the field or property name unless an alternative name
	///is given.
	///</summary>
	[AttributeUsageAttribute(
		 AttributeTargets.Property | AttributeTargets.Field,
		 AllowMultiple=false)]
	public class RegistryElementAttribute : Attribute
	{
		///<summary>Use this overload to specify an alternative name for the element in
		///the registry.</summary>
		private string m_name;
		/// <summary>
		/// Only null is rejected; an empty name is accepted as given.
		/// </summary>
		public RegistryElementAttribute(string name)
		{
			if(name == null)
			{	
				throw new Exception("Registry Element name cannot be null");
			}
			m_name = name;
		}

		///<summary>Alternative name to use when storing the field or property
		///in the registry.</summary>
		public string name{get{return m_name;}}
	}


	///<summary>Attribute used to specify a field or property should be ignore for
	///serialization or deserialization to/from the registry.</summary>
	[AttributeUsageAttribute(
		 AttributeTargets.Property | AttributeTargets.Field,
		 AllowMultiple=false)]
	public class RegistryIgnoreAttribute : Attribute
	{
		public RegistryIgnoreAttribute()
		{
		}
	}

}
