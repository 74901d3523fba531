using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace TELLERA.Datacenter.Legacy.MessageService
{
		[Serializable]
	[DesignerCategory("code")]
	[GeneratedCode("System.Xml", "4.0.30319.18408")]
	[DebuggerStepThrough]
	[SoapType(Namespace = "http://dalronex.com/types/MessageService")]
	public class StubbingMessageRequest
	{
		private int userIDField;

		private int partitionIDField;

		private long storageIDField;

		public int userID
		{
			get
			{
				return userIDField;
			}
			set
			{
				userIDField = value;
			}
		}

		public int partitionID
		{
			get
			{
				return partitionIDField;
			}
			set
			{
				partitionIDField = value;
			}
		}

		public long storageID
		{
			get
			{
				return storageIDField;
			}
			set
			{
				storageIDField = value;
			}
		}

		public StubbingMessageRequest()
		{
		}

		public StubbingMessageRequest(int userId, OrphanMessage message)
		{
			userIDField = userId;
			partitionIDField = message.partitionID;
			storageIDField = message.storageID;
		}

		public StubbingMessageRequest(int userId, int partitionId, long storageId)
		{
			userIDField = userId;
			partitionIDField = partitionId;
			storageIDField = storageId;
		}
	}
	[Serializable]
	[DesignerCategory("code")]
	[GeneratedCode("System.Xml", "4.0.30319.18408")]
	[DebuggerStepThrough]
	[SoapType(Namespace = "http://dalronex.com/types/MessageService")]
	public class StubbingPolicyUserInfoResponse : IComparable<StubbingPolicyUserInfoResponse>
	{
		private int[] userIDsField;

		private string policyNameField;

		private int attachmentSizeThresholdField;

		private string[] systemIDsField;

		private int ageThresholdField;

		private int policyIDField;

		private int inlineSizeThresholdField;

		public int[] userIDs
		{
			get
			{
				return userIDsField;
			}
			set
			{
				userIDsField = value;
			}
		}

		public string policyName
		{
			get
			{
				return policyNameField;
			}
			set
			{
				policyNameField = value;
			}
		}

		public int attachmentSizeThreshold
		{
			get
			{
				return attachmentSizeThresholdField;
			}
			set
			{
				attachmentSizeThresholdField = value;
			}
		}

		public string[] systemIDs
		{
			get
			{
				return systemIDsField;
			}
			set
			{
				systemIDsField = value;
			}
		}

		public int ageThreshold
		{
			get
			{
				return ageThresholdField;
			}
			set
			{
				ageThresholdField = value;
			}
		}

		public int policyID
		{
			get
			{
				return policyIDField;
			}
			set
			{
				policyIDField = value;
			}
		}

		public int inlineSizeThreshold
		{
			get
			{
				return inlineSizeThresholdField;
			}
			set
			{
				inlineSizeThresholdField = value;
			}
		}

		public StubbingPolicyUserInfoResponse()
		{
		}

		public int CompareTo(StubbingPolicyUserInfoResponse other)
		{
			return policyID - other.policyID;
		}
	}
}
