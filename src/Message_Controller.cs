/*
 * Shows one message row and acts on it through the server. Init stores the Messages record, puts
 * the row at the top of p_background_messages and styles it bold with a closed icon when unread.
 * Read and Delete each start a coroutine that posts the row id to Read_Messages or
 * Delete_Messages. Only on a success response does the callback change the row and the stored
 * record and call into Player. Failures are logged and leave both the row and the record as they
 * were.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class Message_Controller : MonoBehaviour
{
    public Messages messages
    {
        get;
        private set;
    }

    public GameObject p_message;
    public Text t_from;
    public Text t_subject;
    public Text t_data;
    public Toggle t_selector;
    public Button b_read;
    public Messages originaldata;

    public void Init(Messages data)
    {
        originaldata = data;
        // Every row gets the same name, so rows can't be told apart by a name lookup.
        gameObject.name = "message_";
        var container = GameObject.Find("p_background_messages");
        gameObject.transform.SetParent(container.transform);
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, 100);
        gameObject.transform.localScale = new Vector3(1, 1, 1);
        // Making the row the first sibling puts each new row ahead of the ones added before it.
        gameObject.transform.SetAsFirstSibling();
        // readed 0 gives a bold subject, date and sender with the closed mail icon. Any other
        // value keeps the normal style with the opened icon.
        if (data.readed == 0)
        {
            t_subject.fontStyle = FontStyle.Bold;
            t_data.fontStyle = FontStyle.Bold;
            t_from.fontStyle = FontStyle.Bold;
            b_read.GetComponent<Image>().sprite = Resources.Load<Sprite>("message/Mail-Icon");
        }
        else
        {
            b_read.GetComponent<Image>().sprite = Resources.Load<Sprite>("message/Mail-Icon-Opened");
        }
        t_from.text = data.msg_from;
        t_subject.text = data.subject;
        // Only the first five characters of the date's default, culture-dependent string are
        // shown.
        t_data.text = data.dateIns.ToString().Substring(0, 5);
    }

    public void Read()
    {
        // Can also be called on a message that is already read; it posts the read again and calls
        // show_message again.
        StartCoroutine(
            iread_message((status) =>
            {
                // The callback only ever receives 1, so this block is the success path: the row
                // drops its bold style and shows the opened icon.
                if (status != 0)
                {
                    t_subject.fontStyle = FontStyle.Normal;
                    t_data.fontStyle = FontStyle.Normal;
                    t_from.fontStyle = FontStyle.Normal;
                    b_read.GetComponent<Image>().sprite = Resources.Load<Sprite>("message/Mail-Icon-Opened");
                    // show_message receives the record while readed is still 0; readed is set to 1
                    // right after.
                    Singleton<Player>.Instance.show_message(originaldata);
                    originaldata.readed = 1;
                }
            })
        );
        StopCoroutine("iread_message");
    }
    /// <summary>
    /// Sends {id: row_id}, serialized as JSON, in the url-encoded form field "request". The
    /// callback is called only with 1 and only after a success status, so a failed read never
    /// clears the bold style.
    /// </summary>
    private IEnumerator iread_message(Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();
        var serialized = JsonConvert.SerializeObject(new Act_Messages() { id = originaldata.row_id });
        HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/Read_Messages"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        // Yields until BestHTTP finishes, then acts on the final state; only Finished with a
        // success status reaches the callback.
        yield return StartCoroutine(request);
        switch (request.State)
        {
            case HTTPRequestStates.Finished:

                if (request.Response.IsSuccess)
                {
                    doned = 1;
                    callback(doned);

                }
                else
                {
                    Debug.LogWarning(
                        string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                      request.Response.StatusCode,
                                      request.Response.Message,
                                      request.Response.DataAsText));
                };
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }


    }



    /// <summary>
    /// A value of 1 checks the selector; any other value unchecks it.
    /// </summary>
    public void Select(int select)
    {
        if (select == 1)
        {
            t_selector.isOn = true;
        }
        else
        {
            t_selector.isOn = false;
        }

    }



    public void Delete()
    {
        StartCoroutine(
           idelete_message((status) =>
           {
               if (status != 0)
               {
                   // The record is marked deleted and the row is hidden, not destroyed, before
                   // Player.Show_Messages is called.
                   originaldata.deleted = 1;
                   p_message.SetActive(false);
                   Singleton<Player>.Instance.Show_Messages();
               }
           })
       );
        StopCoroutine("idelete_message");
    }

    /// <summary>
    /// Uses the same request and outcome handling as iread_message, but posts to Delete_Messages. A
    /// failed delete leaves the row visible and the record unchanged.
    /// </summary>
    private IEnumerator idelete_message(Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();
        var serialized = JsonConvert.SerializeObject(new Act_Messages() { id = originaldata.row_id });
        HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/Delete_Messages"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        yield return StartCoroutine(request);
        switch (request.State)
        {
            case HTTPRequestStates.Finished:

                if (request.Response.IsSuccess)
                {
                    doned = 1;
                    callback(doned);

                }
                else
                {
                    Debug.LogWarning(
                        string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                      request.Response.StatusCode,
                                      request.Response.Message,
                                      request.Response.DataAsText));
                };
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }

    }

}
