// Stand-in for the host's automated basic-test messages (Kies.Interface.Framework): a request names an action, the response carries the result.
using System.Collections.Generic;

namespace Kies.Interface.Framework
{
    public class ActionRequestParameter
    {
        public string Folder { get; set; }
        public List<string> FileList { get; set; }
        public string File { get; set; }
        public string LogFilePath { get; set; }
        public string Playlist { get; set; }
    }

    public class ActionRequest
    {
        public ActionRequest()
        {
            Parameter = new ActionRequestParameter();
        }

        public string ActionID { get; set; }
        public BATAction Action { get; set; }
        public ActionRequestParameter Parameter { get; set; }
    }

    public class ActionResponseParameter
    {
        public BATErrorCode ErrorCode { get; set; }
    }

    public class ActionResponse
    {
        public ActionResponse()
        {
            Parameter = new ActionResponseParameter();
        }

        public string ActionID { get; set; }
        public ActionResponseParameter Parameter { get; set; }
    }
}
