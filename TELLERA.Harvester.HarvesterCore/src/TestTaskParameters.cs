/*
 * Holds one serializable string parameter, TestValue; the parameterless constructor starts it as
 * an empty string instead of null.
 */
using System;

namespace TELLERA.Harvester.HarvesterCore
{
	/// <summary>
	/// TestTaskParameters.
	/// </summary>
	[Serializable()]
	public class TestTaskParameters
	{
		public TestTaskParameters(string s)
		{
			m_testValue = s;
		}

		public TestTaskParameters()
		{
			m_testValue = "";
		}

		private string m_testValue;

		public string TestValue
		{
			get { return(m_testValue); }
			set 
			{
				m_testValue = value; 
			}
		}
	}
}
