/*
 * Holds one web request's outcome: response text, result code, status, optional caller arguments
 * and a success flag.
 */
namespace ETModel
{
	public class WebResult
    {
        public string Resp;
        public EM_HttpResult Result;
        public string Status;
        public object Args = null;

        public bool WebStatusIsSuccess = false;

        public override string ToString()
        {
            return string.Format("Resp: {0}, Result: {1}, Status: {2}", Resp, Result, Status);
        }
    }
}
