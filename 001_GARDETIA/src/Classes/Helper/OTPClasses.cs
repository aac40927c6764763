/*
 * Plain types that Newtonsoft.Json fills from a login-code response, plus a printer size setting.
 * OTPCode holds a status and a data block whose ResponseData nests user, company and agent
 * records. Each JsonProperty maps a snake_case key to a property, and every value is read as a
 * string.
 */
using Newtonsoft.Json;
namespace GARDETIA.Classes.Helper
{
    public class OTPCode
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public ResponseData Data { get; set; }
    }

    /// <summary>
    /// Any nested record stays null when its key is missing from the response.
    /// </summary>
    public class ResponseData
    {
        [JsonProperty("login_code")]
        public string LoginCode { get; set; }

        [JsonProperty("user_data")]
        public UserData UserData { get; set; }

        [JsonProperty("company_data")]
        public CompanyData CompanyData { get; set; }

        [JsonProperty("agent_data")]
        public AgentData AgentData { get; set; }
    }

    public class UserData
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("user_name")]
        public string UserName { get; set; }

        [JsonProperty("login_phone")]
        public string LoginPhone { get; set; }

        [JsonProperty("english_name")]
        public string EnglishName { get; set; }

        [JsonProperty("the_company")]
        public string TheCompany { get; set; }

        [JsonProperty("dashboard_style")]
        public string DashboardStyle { get; set; }

        [JsonProperty("lang_dir")]
        public string LangDir { get; set; }
    }

    public class CompanyData
    {
        [JsonProperty("company_id")]
        public string CompanyId { get; set; }

        [JsonProperty("company_name")]
        public string CompanyName { get; set; }

        [JsonProperty("agent_id")]
        public string AgentId { get; set; }
    }

    public class AgentData
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("user_name")]
        public string UserName { get; set; }

        [JsonProperty("logo_url")]
        public string LogoUrl { get; set; }

        [JsonProperty("notify_template")]
        public string NotifyTemplate { get; set; }
    }
    /// <summary>
    /// Has no JsonProperty attributes, so JSON keys must match the property names; sizes are
    /// strings with units, such as 72mm.
    /// </summary>
    internal class PrinterConfigJSON
    {
        public string Printer1Width { get; set; }
        public string Printer1Height { get; set; }
        public string Printer2Width { get; set; }
        public string Printer2Height { get; set; }

        /// <summary>
        /// These defaults survive for keys that a deserialized document leaves out, because
        /// Newtonsoft.Json runs this constructor before it sets properties.
        /// </summary>
        public PrinterConfigJSON()
        {
            Printer1Width = "72mm";
            Printer1Height = "3276mm";
            Printer2Width = "72mm";
            Printer2Height = "2794mm";
        }
    }
}
