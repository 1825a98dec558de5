/*
 * JSON-mapped reward amounts in three fields: xp, hc and sc.
 */
using Newtonsoft.Json;

namespace Model
{
    public class Rewards
    {
        [JsonProperty(PropertyName = "xp")]
        public int XP;

        [JsonProperty(PropertyName = "hc")]
        public int HC;

        [JsonProperty(PropertyName = "sc")]
        public int SC;
    }
}
