/*
 * Reads the instant-message retention policy from a response such as
 * {"IMRetentionPolicyResult":{"maxRetentionPeriod":30}} and yields 30.
 */
using Newtonsoft.Json;

namespace TELLERA.Datacenter.Services.InstantMessage
{
    public class IMRetentionPolicyResult
    {
        [JsonProperty("maxRetentionPeriod")]
        public int MaxRetentionPeriod;
    }

    public class IMRetentionPolicyResponse
    {
        [JsonProperty("IMRetentionPolicyResult")]
        public IMRetentionPolicyResult IMRetentionPolicyResult { get; set; }

        /// <summary>
        /// When maxRetentionPeriod is missing from the inner object, the int field keeps its
        /// default and 0 is returned.
        /// </summary>
        public static int FromJson(string jsonResponse)
        {
            var imRetentionPolicyResponse = (IMRetentionPolicyResponse)JsonConvert.DeserializeObject(jsonResponse, typeof(IMRetentionPolicyResponse));
            return imRetentionPolicyResponse.IMRetentionPolicyResult.MaxRetentionPeriod;
        }
    }
}
