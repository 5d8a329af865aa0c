/*
 * Shares text and a new screenshot through an Android ACTION_SEND intent. ShareScreenshotWithText
 * deletes any earlier capture and asks Unity to write a new one. A coroutine then polls until the
 * file exists and calls Share, which picks an image or HTML mime type and hands off to
 * ShareAndroid to build and start the intent.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;

public class NativeShare : MonoBehaviour {

    public string          ScreenshotName = "gladiatorheroesscreenshot.png";
    
   public void ShareScreenshotWithText( string text)
   {
       string screenShotPath = Application.persistentDataPath + "/" + ScreenshotName;
       // Deleting first makes the wait in delayedShare end on the new capture rather than on a
       // file left by an earlier share.
       if (File.Exists(screenShotPath))
           File.Delete(screenShotPath);

       ScreenCapture.CaptureScreenshot(ScreenshotName);
       StartCoroutine( delayedShare( screenShotPath , text ) );

   }

   IEnumerator delayedShare( string screenShotPath, string text )
   {
       while (!System.IO.File.Exists(screenShotPath))
       {
           // Polls because the screenshot file is written later, not during the CaptureScreenshot
           // call.
           yield return new WaitForSeconds(0.05f);
       }

       Share(text, screenShotPath, string.Empty);
   }

   
   public void Share(string shareText, string imagePath, string url, string subject = "")
   {
       string[] files = new string[1];
       files[0] = imagePath;

       ShareAndroid(shareText, files, url, subject, string.IsNullOrEmpty(imagePath) ? "text/html" : "image/*");
   }

   public static void ShareAndroid(string body, string[] filePaths = null, string url = null, string subject = "", string mimeType = "text/html", bool chooser = false, string chooserText = "Select sharing app")
   {
       using (AndroidJavaClass intentClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
       using (AndroidJavaObject currentActivity = intentClass.GetStatic<AndroidJavaObject>("currentActivity"))
       using (AndroidJavaClass intentObject = new AndroidJavaClass("android.content.Intent"))
       using (AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent"))
       {
           // Each Call result sits in an empty using block only so the returned Java reference is
           // released at once.
           using (intent.Call<AndroidJavaObject>("setAction", intentObject.GetStatic<string>("ACTION_SEND"))) 
           { }

           using (intent.Call<AndroidJavaObject>("setType", mimeType)) { }
           using (intent.Call<AndroidJavaObject>("putExtra", intentObject.GetStatic<string>("EXTRA_SUBJECT"), subject)) { }
           using (intent.Call<AndroidJavaObject>("putExtra", intentObject.GetStatic<string>("EXTRA_TEXT"), body)) { }

           // A non-empty url takes precedence and is attached as the stream. File paths are used
           // only when url is null or empty, and only the first path is attached.
           if (!string.IsNullOrEmpty(url))
           {

               using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
               using (AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", url))
               using (intent.Call<AndroidJavaObject>("putExtra", intentObject.GetStatic<string>("EXTRA_STREAM"), uriObject)) { }
           }
           else if (filePaths != null)
           {
               using (AndroidJavaClass fileProvider = new AndroidJavaClass("android.support.v4.content.FileProvider"))
               using (AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext"))
               using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
               using (AndroidJavaObject fileURIArrayList = new AndroidJavaObject("java.util.ArrayList"))
               {
                   //calculate file FileProvider authority and get FileProvider object

                   string packageName = context.Call<string>("getPackageName");

                   // The content URI uses the package name plus ".provider" as its authority, so
                   // the app's FileProvider must be declared with that authority; a package named
                   // game.app gives game.app.provider.
                   string FileProviderAuthority = packageName + ".provider";
                   AndroidJavaObject file = new AndroidJavaObject("java.io.File", filePaths[0]);

                   AndroidJavaObject fileUri = fileProvider.CallStatic<AndroidJavaObject>("getUriForFile", context, FileProviderAuthority, file);

                   // The read permission flag lets the receiving app open the screenshot's content
                   // URI.
                   int FLAG_GRANT_READ_URI_PERMISSION = intent.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION");

                   intent.Call<AndroidJavaObject>("addFlags", FLAG_GRANT_READ_URI_PERMISSION);
                   using (intent.Call<AndroidJavaObject>("putExtra", intentObject.GetStatic<string>("EXTRA_STREAM"), fileUri))
                   { }
               }

           }
           // With chooser set, the intent is wrapped in a chooser titled chooserText; otherwise it
           // is started directly.
           if (chooser)
           {
               AndroidJavaObject jChooser = intentObject.CallStatic<AndroidJavaObject>("createChooser", intent, chooserText);
               currentActivity.Call("startActivity", jChooser);
           }
           else
           {
               currentActivity.Call("startActivity", intent);
           }
       }
   }
}
