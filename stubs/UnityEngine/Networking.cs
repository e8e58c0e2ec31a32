// Stand-in for the Unity engine: UnityWebRequest, real HTTP through one HttpClient (which honours http_proxy).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking;

public class DownloadHandler
{
    public string text { get; internal set; } = "";
}

public class UnityWebRequestAsyncOperation : AsyncOperation
{
    public UnityWebRequest webRequest { get; internal set; }
}

public class UnityWebRequest : IDisposable
{
    static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
    readonly string url;
    readonly WWWForm form;

    UnityWebRequest(string url, WWWForm form)
    {
        this.url = url;
        this.form = form;
    }

    public DownloadHandler downloadHandler { get; } = new DownloadHandler();

    public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData);

    // Posts the form (application/x-www-form-urlencoded) on the thread pool; done when the answer is in.
    // A failed request leaves the text empty.
    public UnityWebRequestAsyncOperation SendWebRequest()
    {
        UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation { webRequest = this };
        Task.Run(async () =>
        {
            try
            {
                using HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                downloadHandler.text = await response.Content.ReadAsStringAsync();
            }
            catch (Exception)
            {
                downloadHandler.text = "";
            }
            op.done = true;
        });
        return op;
    }

    public void Dispose()
    {
    }
}
