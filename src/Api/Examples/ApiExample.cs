using UnityEngine;
using Networking;
namespace Api.Examples
{
    public class ApiExample : MonoBehaviour
    {
        /// <summary>
        /// Set only by RequestObjectData's success callback, so it shows real data in the Inspector
        /// once that response has arrived.
        /// </summary>
        [SerializeField] private GetTodoRequest.ResponseObject todo;
        // Start is called before the first frame update
        void Start()
        {
            HttpClient.OnCompleted += statusCode => { };
            var url = "https://jsonplaceholder.typicode.com/todos/100";
            var urlFormatParms = "https://jsonplaceholder.typicode.com/{0}/{1}";
            RequestContentUrl(url);
            RequestContentUrlWithFormatParams(urlFormatParms, "todos",5);

            RequestObjectData();
        }

        private void RequestObjectData()
        {
            // Unlike the other two calls, no URL string is given; GetTodoRequest carries its
            // address in its Url attribute, and null is passed as the body argument.
            HttpClient.CreateRequest<GetTodoRequest>("GET", null)
                .Send<GetTodoRequest.ResponseObject>(res => todo = res,
                err => Debug.LogError(err));
        }

        private void RequestContentUrl(string url)
        {
            // The response text goes into data, the Inspector text area declared at the end of the
            // class.
            HttpClient.CreateRequest(url, RequestMethod.GET).Send(res=>data=res.ToString(),
                err =>Debug.LogError(err));
        }
        private void RequestContentUrlWithFormatParams(string url,params object[] formatParams)
        {
            var request = HttpClient.CreateRequest(url, RequestMethod.GET);
            request.AddFormatParams(formatParams);
            request.Send(res => Debug.Log(res.ToString()),
                err => Debug.LogError(err));
        }

        /// <summary>
        /// Shown as a text area between five and fifteen lines tall in the Inspector.
        /// </summary>
        [SerializeField]
        [TextArea(5,15)]
        private string data = "";
    }
}
