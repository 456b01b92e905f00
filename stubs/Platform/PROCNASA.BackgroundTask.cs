// Stand-in for the platform's LORVAVEX.PROCNASA.BackgroundTask library: a call-back that hands
// progress and result messages from the work classes to whoever listens (a form, a test).
using System.Data;

namespace LORVAVEX.PROCNASA.BackgroundTask
{
    public class CLS_BackgroundResponseInfo
    {
        public string StepCustom { get; set; }
        public string MssgGral { get; set; }
        public string MssgDet { get; set; }
        public string MssgError { get; set; }
        public DataTable TableValue { get; set; }
    }

    public delegate void BackgroundResponseHandler(CLS_BackgroundResponseInfo response);

    public class CLS_BackgroundCallBack
    {
        public event BackgroundResponseHandler Response;

        public void FireEvent(CLS_BackgroundResponseInfo response)
        {
            Response?.Invoke(response);
        }
    }
}
