/*
 * Carries three independent boolean flags, all false until set, describing one result.
 */
namespace WelteRix.Classes
{
    public class CLS_Result_Info
    {
        public bool IsItCompany { get; set; }
        public bool HasError { get; set; }
        public bool ErrorLoad { get; set; }

    }
}
