/*
 * Turns an item name into a plain GET UnityWebRequest by appending the name to a fixed base URL
 * built from the bucket host. The request is only created here, and callers send it, for example
 * through CheckDownload.
 */
using System.Security.Cryptography;
using UnityEngine.Networking;
using UnityEngine;

public class S3Connector : MonoBehaviour
{
    private static readonly string AWS_ACCESS_KEY_ID = "YOUR_AWS_ACCESS_KEY_ID";

    private static readonly string AWS_SECRET_ACCESS_KEY = "YOUR_AWS_SECRET_ACCESS_KEY";

    private static readonly string BUCKET = "game-files.s3.dualstack.us-east-1";

    private static readonly string AWS_S3_URL_BASE_VIRTUAL_HOSTED = "https://" + BUCKET + ".amazonaws.com/";

    private static readonly string AWS_S3_URL = AWS_S3_URL_BASE_VIRTUAL_HOSTED;

    public static void SendAmasonS3Request(string itemName, out UnityWebRequest downloader)
    {
        // The name is appended as given, with no separator or escaping, so it must already be a
        // relative key.
        string finalUrl = AWS_S3_URL + itemName;
        downloader = UnityWebRequest.Get(finalUrl);
    }
}
