// Stand-in for the platform's own panel services that the incoming auto-replies post to (the program's
// IncomingReplyServiceUrl points here, at /panel): the XML send API (xml/default.aspx) and the İYS opt-in
// service (OptIn.asmx/SendOptInMessage). Each request is kept as a line in panel/xml.log or panel/optin.log
// and answered with an id made here.
using System.Threading;

namespace SMSCenter.Stubs
{
    public sealed class PanelServer
    {
        private readonly string folder;
        private int lastId;

        public PanelServer(string folder)
        {
            this.folder = folder;
        }

        public HttpReply Serve(HttpRequest request)
        {
            int id = Interlocked.Increment(ref lastId);
            if (request.Path.EndsWith("/SendOptInMessage"))
            {
                HttpServer.Keep(folder, "optin.log", id + "\t" + request.Body);
                return new HttpReply("{\"d\":{\"id\":" + id + "}}", "application/json; charset=utf-8");
            }
            if (request.Path.EndsWith("/xml/default.aspx"))
            {
                HttpServer.Keep(folder, "xml.log", id + "\t" + request.Body);
                return new HttpReply("<response><status code=\"200\">OK</status><data><id>" + id + "</id></data></response>");
            }
            return new HttpReply("no panel service at " + request.Path, "text/plain", 404);
        }
    }
}
