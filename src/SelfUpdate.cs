using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SelfUpdate : MonoBehaviour
{
    /// <summary>
    /// Scoped guard. It will execute action given as onCreate_ when created and action given as onDispose_ when destroyed
    /// </summary>
    [System.Serializable]
    class ScopeGuard : System.IDisposable
    {
        System.Action onDispose = null;
        System.Action onCreate = null;

        /// <summary>
        /// Either action may be null. onCreate runs immediately inside the constructor, before the
        /// guard is returned.
        /// </summary>
        public ScopeGuard(System.Action onCreate_, System.Action onDispose_)
        {
            onCreate = onCreate_;
            onDispose = onDispose_;

            if (onCreate != null)
                onCreate();
        }

        /// <summary>
        /// Executes the action given as onDispose_
        /// </summary>
        public void Dispose()
        {
            if (onDispose != null)
            {
                onDispose();
            }
        }
    }

    /// <summary>
    /// C# class that shows is coroutines are active. It is used as a tracker of current update state.
    /// You may query its state, but DO NOT alter any of its fields!
    /// </summary>
    [System.Serializable]
    class CoroutineGuard : System.IDisposable
    {
        
        SelfUpdate selfUpdate = null;
        
        public CoroutineGuard(SelfUpdate updater)
        {
            selfUpdate = updater;
            // This is a single flag, not a count. When two guarded coroutines overlap, the first
            // one to finish sets it false while the other is still running.
            selfUpdate.coroutinesActive = true;
        }

        /// <summary>
        /// Void out coroutine activity tracker. Do not call manually!
        /// </summary>
        public void Dispose()
        {
            // Unity's bool conversion is false once the component is destroyed, so a guard ending
            // after its owner is gone writes nothing.
            if (selfUpdate)
                selfUpdate.coroutinesActive = false;
        }
    }

    /// <summary>
    /// Simple holder for string request results
    /// </summary>
    [System.Serializable]
    public class ServerTextRequestResult
    {
        public string str = "";
        public bool success = false;
        public string log = "";
    }

    /// <summary>
    /// Simple holder for byte buffer request results
    /// </summary>
    [System.Serializable]
    public class ServerByteRequestResult
    {
        public byte[] bytes = null;
        public bool success = false;
        public string log = "";
    };

    [Header("Servers")]
    /// <summary>
    /// List of servers to pull the data from
    /// </summary>
    [Tooltip("List of servers to pull the data from")]
    public string[] servers = new string[]{"ftp://192.168.1.35"};

    /// <summary>
    /// Version file to pull
    /// </summary>
    [Tooltip("Name of the version file within \"platform\" directory")]
    public string versionFile = "version.txt";
    /// <summary>
    /// Filename of the package file to download
    /// </summary>
    [Tooltip("Name of the package file to download")]
    public string basePackageName = "BlankApp";

    /// <summary>
    /// If set, this will become the application version for updates
    /// </summary>
    [Tooltip("If set, this string will be used instead of value specified in player/bundle settings")]
    public string currentVersionOverride = "";

    /// <summary>
    /// If set to true, updater will automatically check for updates after Start()
    /// </summary>
    [Tooltip("Automatically check updates if set to true")]
    public bool autoCheckUpdates = false;
    /// <summary>
    /// Automatically check for updates if set to true
    /// </summary>
    [Tooltip("Automatically check updates, present user with ui screen if they're available.")]
    public bool autoDownloadUpdates = false;
    /// <summary>
    /// If set to true, quit the game if there are no updates
    /// </summary>
    [Tooltip("Quit if no updates")]
    public bool quitIfNotUpdated = false;
    /// <summary>
    /// Set to true if it is desired that updater should open the new version of the game in a web browser
    /// instead of downloading and installing it
    /// </summary>
    [Tooltip("If true, updater will not attempt to install updates and will open them in a browser instead")]
    public bool onlyOpenUpdatesInBrowser = false;

    /// <summary>
    /// Set to true if you want the app to terminate after update attempt
    /// </summary>
    [Tooltip("Close application after attempting to install an update")]
    public bool terminateAfterUpdate = false;

    /// <summary>
    /// If true, updater will try to save the update into cache directory. This is bad, it is here for making buggy
    /// exe installation possible. Do not use it.
    /// </summary>
    [Tooltip("Use cache dir for downloads. Do not use this")]
    public bool useCacheDir = false;

    /// <summary>
    /// If true, will try to save the update's file into external storage's root directory (/mnt/sdcard)
    /// If false, it will save it into (/mnt/sdcard/Downloads)
    /// </summary>
    [Tooltip("Use root of external storage to store downloaded pavckages.")]
    public bool useExternalStorageRoot = false;

    [Header("UI")]
    /// <summary>
    /// Blocking screen.
    /// </summary>
    [Tooltip("Block screen")]
    public GameObject blockScreen = null;
    /// <summary>
    /// Program selector UI component. It is hidden while modal windows are shown.
    /// </summary>
    public ProgramSelector programSelector = null;
    /// <summary>
    /// Update window holder. See UpdateWindow class member for details
    /// </summary>
    public UpdateWindow updateWindow = null;
    /// <summary>
    /// Error window holder. See ErrorWindow class member for details
    /// </summary>
    public ErrorWindow errorWindow = null;
    /// <summary>
    /// Download window holder. See DownloadWindow class member for details
    /// </summary>
    public DownloadWindow downloadWindow = null;

    /// <summary>
    /// Text component to display error and updater messages
    /// </summary>
    [Tooltip("This component will be used to display messages by updater")]
    public Text messageDisplayComponent = null;
    /// <summary>
    /// Text component to display currently installed version
    /// </summary>
    [Tooltip("This component will be used to display found version")]
    public Text versionDisplay = null;

    /// <summary>
    /// Text component to display update status
    /// </summary>
    [Tooltip("A text component for update status")]
    public Text updateStatusIndicator = null;
    /// <summary>
    /// Game object to toggle based on whether update is available
    /// </summary>
    [Tooltip("This game object will be enabled if updates are available")]
    public GameObject updateControls = null;

    [Header("Internal")]
    /// <summary>
    /// Used internally to track currently executing coroutines
    /// </summary>
    public bool coroutinesActive = false;
    /// <summary>
    /// Version of the server file. Empty if not found yet
    /// </summary>
    public string mostRecentVersion = "";
    /// <summary>
    /// True if server file exists and is different from current version
    /// </summary>
    public bool updatesAvailable = false;
    /// <summary>
    /// True if update has been accepted by user
    /// </summary>
    public bool updateAccepted = false;

    /// <summary>
    /// Current version of the application. If currentVersionOverride is set, this one will always
    /// be used
    /// </summary>
    /// <value></value>
    public string currentVersion
    {
        get
        {
            // An empty or null override falls back to the player or bundle version.
            if (!string.IsNullOrEmpty(currentVersionOverride))
                return currentVersionOverride;
            
            return Application.version;
        }
    }

    private string getAndroidCacheDir()
    {
        string cacheDir = UnityEngine.Application.persistentDataPath;

        // Off Android, and on Android when JNI throws or returns an empty path, persistentDataPath
        // is returned.
        if (UnityEngine.Application.platform != RuntimePlatform.Android)
            return cacheDir;

        try
        {
            var contextWrapperClass = AndroidJNI.FindClass("android/content/ContextWrapper");
            var fnGetCacheDir = AndroidJNIHelper.GetMethodID(contextWrapperClass, "getCacheDir", "()Ljava/io/File;");

            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // The activity is a ContextWrapper subclass, so the getCacheDir method ID
                    // taken from ContextWrapper is valid on it.
                    IntPtr fileObjRawPtr = AndroidJNI.CallObjectMethod(currentActivity.GetRawObject(), fnGetCacheDir, new jvalue[0]);

                    var fileClass = AndroidJNI.FindClass("java/io/File");
                    var fnGetAbsolutePath = AndroidJNIHelper.GetMethodID(fileClass, "getAbsolutePath", "()Ljava/lang/String;");

                    string cacheDirStr = AndroidJNI.CallStringMethod(fileObjRawPtr, fnGetAbsolutePath, new jvalue[0]);

                    if (!string.IsNullOrEmpty(cacheDirStr))
                    {
                        return cacheDirStr;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log(e.ToString());
        }

        return cacheDir;
    }

    private string getAndroidDownloadsFolder()
    {
        string downloadDir = "";

        try
        {
            IntPtr environmentClass = AndroidJNI.FindClass("android/os/Environment");
            IntPtr downloadsFieldID = AndroidJNI.GetStaticFieldID(environmentClass, "DIRECTORY_DOWNLOADS", "Ljava/lang/String;");

            string dirType = AndroidJNI.GetStaticStringField(environmentClass, downloadsFieldID);

            IntPtr fnGetExtDir = AndroidJNI.GetStaticMethodID(environmentClass, "getExternalStoragePublicDirectory", "(Ljava/lang/String;)Ljava/io/File;");
            jvalue[] parameters = new jvalue[1];
            // Environment.getExternalStoragePublicDirectory takes the directory type as a Java
            // string, so the managed string read above is converted back.
            parameters[0].l = AndroidJNI.NewStringUTF(dirType);

            IntPtr fileObjRawPtr = AndroidJNI.CallStaticObjectMethod(environmentClass, fnGetExtDir, parameters);

            var fileClass = AndroidJNI.FindClass("java/io/File");
            var fnGetAbsolutePath = AndroidJNI.GetMethodID(fileClass, "getAbsolutePath", "()Ljava/lang/String;");

            // If any JNI step throws, the warning is logged and "" is returned. Callers treat an
            // empty path as "try the next location".
            downloadDir = AndroidJNI.CallStringMethod(fileObjRawPtr, fnGetAbsolutePath, new jvalue[0]);
        }
        catch(System.Exception e)
        {
            Debug.LogWarningFormat("Exception: {0}", e.Message);
        }

        return downloadDir;
    }

    private string getAndroidExternalStorageDir()
    {
        string downloadDir = "";

        try
        {
            IntPtr environmentClass = AndroidJNI.FindClass("android/os/Environment");
            IntPtr fnGetExtDir = AndroidJNI.GetStaticMethodID(environmentClass, "getExternalStorageDirectory", "()Ljava/io/File;");
            IntPtr fileObjRawPtr = AndroidJNI.CallStaticObjectMethod(environmentClass, fnGetExtDir, new jvalue[0]);
            var fileClass = AndroidJNI.FindClass("java/io/File");
            var fnGetAbsolutePath = AndroidJNI.GetMethodID(fileClass, "getAbsolutePath", "()Ljava/lang/String;");

            // Same contract as the Downloads lookup: "" on any exception.
            downloadDir = AndroidJNI.CallStringMethod(fileObjRawPtr, fnGetAbsolutePath, new jvalue[0]);
        }
        catch (System.Exception e)
        {
            Debug.LogWarningFormat("Exception: {0}", e.Message);
        }

        return downloadDir;
    }

    /// <summary>
    /// Returns package extension for current platform, typically .zip or .apk
    /// </summary>
    /// <returns></returns>
    public string getPlatformPackageExtension()
    {
        // Example: basePackageName "BlankApp" becomes "BlankApp.apk" on Android and "BlankApp.zip"
        // elsewhere.
        if (UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            return ".apk";
        }

        return ".zip";
    }

    private void openAndroidApk(string filePath)
    {
        string ACTION_VIEW = "android.intent.action.VIEW";
        string MIME_TYPE_APK = "application/vnd.android.package-archive";

        using (var file = new AndroidJavaObject("java.io.File", filePath))
        {
            using (var intentObject = new AndroidJavaObject("android.content.Intent", ACTION_VIEW))    
            {
                using (AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri"))
                {
                    using (AndroidJavaObject parsedUri = uri.CallStatic<AndroidJavaObject>("fromFile", file))
                    {
                        intentObject.Call<AndroidJavaObject>("setDataAndType", parsedUri, MIME_TYPE_APK);

                        Debug.LogFormat("{0}", intentObject);

                        using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                        {
                            using (AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity"))
                            {
                                using (var packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager"))
                                {
                                    currentActivity.Call("startActivity", intentObject);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    private void openDownloadedFile(string filePath)
    {
        if (UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            openAndroidApk(filePath);
        }
        else
        {
            System.Uri fileUri = new System.Uri(filePath);
            Application.OpenURL(fileUri.AbsoluteUri);
        }
    }

    /// <summary>
    /// Return path to download folder on current platform
    /// </summary>
    /// <returns></returns>
    string getDownloadFolderPath()
    {
        // Android preference order is: the context cache dir if useCacheDir, then the external
        // storage root if useExternalStorageRoot, then the public Downloads folder. Each step is
        // skipped when it returns an empty path. Every other platform, and Android after all steps
        // fail, uses temporaryCachePath.
        if (UnityEngine.Application.platform == RuntimePlatform.Android)
        {
            string downloadDir = Application.temporaryCachePath;

            if (useCacheDir)
            {
                downloadDir = getAndroidCacheDir();
                
                if (!string.IsNullOrEmpty(downloadDir))
                    return downloadDir;
            }

            if (useExternalStorageRoot)
            {
                downloadDir = getAndroidExternalStorageDir();

                if (!string.IsNullOrEmpty(downloadDir))
                    return downloadDir;
            }

            downloadDir = getAndroidDownloadsFolder();

            if (!string.IsNullOrEmpty(downloadDir))
                return downloadDir;
        }

        return UnityEngine.Application.temporaryCachePath;
    }

    
    private void setErrorMessage(string message)
    {
        if (messageDisplayComponent)
        {
            messageDisplayComponent.color = Color.yellow;
            messageDisplayComponent.text = message;
        }
        
        Debug.LogWarningFormat("Error message: {0}", message);
    }

    private void setLogMessage(string message)
    {
        if (messageDisplayComponent)
        {
            messageDisplayComponent.color = Color.green;
            messageDisplayComponent.text = message;
        }
        
        Debug.LogFormat("Log message: {0}", message);
    }

    /// <summary>
    /// Return platform name as string
    /// </summary>
    /// <returns></returns>
    public string getPlatformName()
    {
        // Any platform other than an Android or Windows player, including the editor, uses the
        // "default" server folder.
        var plat = Application.platform;

        if (plat == RuntimePlatform.Android)
        {
            return "android";
        }
        else if (plat == RuntimePlatform.WindowsPlayer)
        {
            return "windows";
        }

        return "default";
    }

    private string getServerFilePath(string serverUrl, string baseName)
    {
        var plat = getPlatformName();

        return string.Format("{0}/{1}/{2}", serverUrl, plat, baseName);
    }

    private string getServerFilePath(string serverUrl, string baseName, string version)
    {
        var plat = getPlatformName();

        return string.Format("{0}/{1}/{2}/{3}", serverUrl, plat, version, baseName);
    }

    private void setUpdateStatus(string status)
    {
        if (updateStatusIndicator)
            updateStatusIndicator.text = status;

        Debug.LogFormat("Update status: {0}", status);
    }

    private void setUpdateControlState(bool visible)
    {
        if (updateControls)
            updateControls.SetActive(visible);
    }

    /// <summary>
    /// Fetches a server file that containst a single string using WWW class
    /// It tries to get data from each server in the 'servers' collection.
    /// </summary>
    /// <param name="filePath">Relative path to a file</param>
    /// <param name="result">A container with file contents and logging info</param>
    /// <returns>An enumerator object to block or yield return</returns>
    IEnumerator getServerString(string filePath, ServerTextRequestResult result)
    {
        result.success = false;
        result.str = "";
        result.log = "";

        // Servers are tried in array order and the loop stops at the first success. With an empty
        // array, success stays false and log stays empty. The result is reset first, so a holder
        // can be reused.
        for (var i = 0; i < servers.Length; i++)
        {
            var addr = servers[i];

            var wwwHelper = new WWW(getServerFilePath(addr, filePath));

            yield return wwwHelper;

            // Any response with an empty error counts as success, and its text is taken as is.
            if (!string.IsNullOrEmpty(wwwHelper.error))
            {
                var errMsg = string.Format("unable to fetch string {0} from server {1}. Retrying", filePath, addr);

                result.log += errMsg + "\n";

                Debug.LogWarningFormat(errMsg);
                setErrorMessage(errMsg);
            }
            else
            {
                result.success = true;
                result.str = wwwHelper.text;
                break;
            }
        }
    }

    /// <summary>
    /// Fetches a server file into a byte buffer using WWW class
    /// It tries to get data from each server in the 'servers' collection.
    /// </summary>
    /// <param name="filePath">File path, relative to a platform folder on the server</param>
    /// <param name="result">An object holder of file results</param>
    /// <returns>An enumerator object to block or yield return</returns>
    IEnumerator getServerBytes(string filePath, ServerByteRequestResult result, bool useUi = false)
    {
        result.success = false;
        result.bytes = null;
        result.log = "";

        for (var i = 0; i < servers.Length; i++)
        {
            var addr = servers[i];

            // The progress window is opened and closed around each server attempt. It is always
            // closed before the error check, so a failed attempt never leaves it up when the next
            // server is tried.
            var useProgress = useUi && downloadWindow;

            if (useProgress)
            {
                beginModalWindow();

                downloadWindow.gameObject.SetActive(true);
                downloadWindow.setProgress(0.0f);
                downloadWindow.setBytes(0);

                // Waiting one frame lets the window render before the request is created.
                yield return null;
            }

            var wwwHelper = new WWW(getServerFilePath(addr, filePath));

            if (useProgress)
            {
                yield return null;

                while (!wwwHelper.isDone)
                {
                    downloadWindow.setProgress(wwwHelper.progress * 100.0f);
                    yield return 0;
                    downloadWindow.setProgress(wwwHelper.progress * 100.0f);
                }

                downloadWindow.gameObject.SetActive(false);
                endModalWindow();

                yield return null;
            }
            else
                yield return wwwHelper;

            if (!string.IsNullOrEmpty(wwwHelper.error))
            {
                var errMsg = string.Format("unable to fetch string {0} from server {1}. Retrying", filePath, addr);

                result.log += errMsg + "\n";

                Debug.LogWarningFormat(errMsg);
                setErrorMessage(errMsg);
            }
            else
            {
                result.success = true;
                result.bytes = wwwHelper.bytes;
                break;
            }
        }
    }

    /// <summary>
    /// Check for program updates
    /// </summary>
    /// <returns></returns>
    IEnumerator updateCheckCoroutine()
    {
        // The flag stays set until the nested core coroutine finishes and the using block ends.
        using (var coroutineGuard = new CoroutineGuard(this))
        {
            yield return updateCheckCore();
        }
    }

    /// <summary>
    /// Request program updates check coroutine
    /// </summary>
    public void beginUpdateCheck()
    {
        StartCoroutine(updateCheckCoroutine());
    }

    /// <summary>
    /// Request downloading the update
    /// </summary>
    public void beginUpdateDownload()
    {
        StartCoroutine(updateDownloadCoroutine());
    }

    /// <summary>
    /// Request downloading the update, using UI
    /// </summary>
    public void beginUiUpdateDownload()
    {
        StartCoroutine(uiUpdateCoroutine());
    }

    private void beginModalWindow()
    {
        if (blockScreen)
            blockScreen.SetActive(true);

        // The program selector is hidden for as long as any modal window is shown, and
        // endModalWindow shows it again.
        showWindow<ProgramSelector>(programSelector, false);
    }

    private void endModalWindow()
    {
        if (blockScreen)
            blockScreen.SetActive(false);

        showWindow<ProgramSelector>(programSelector, true);
    }

    /// <summary>
    /// Update check core
    /// </summary>
    /// <returns></returns>
    IEnumerator updateCheckCore()
    {
        // State is cleared before the request so the update controls stay hidden while the check
        // runs.
        updatesAvailable = false;
        setUpdateControlState(updatesAvailable);

        mostRecentVersion = "";

        setUpdateStatus("Checking new version...");

        var result = new ServerTextRequestResult();

        yield return getServerString(versionFile, result);

        if (!result.success)
        {
            updatesAvailable = false;
            // On a failed check the current version is reported as the most recent, so the status
            // line shows it and updatesAvailable stays false.
            mostRecentVersion = this.currentVersion;

            Debug.LogFormat("Errors occured while downloading version: {0}", result.log);
        }
        else
        {
            // Trim drops the trailing newline a version file usually ends with. The comparison is
            // plain string inequality, so any difference counts as an update, including an older
            // server version: "1.0\n" against "1.0" is no update, "0.9" against "1.0" is one.
            mostRecentVersion = result.str.Trim();
            updatesAvailable = (mostRecentVersion != this.currentVersion);
        }

        setUpdateControlState(updatesAvailable);
        setUpdateStatus(string.Format("Most recent version: {0}", mostRecentVersion));
    }

    /// <summary>
    /// Displays error window
    /// </summary>
    /// <param name="error"></param>
    /// <returns></returns>
    public IEnumerator displayErrorMessage(string error)
    {
        if (errorWindow)
        {
            beginModalWindow();

            errorWindow.gameObject.SetActive(true);
            errorWindow.setError(error);
            errorWindow.setFocusTo();

            // The window's closeClicked flag is polled once per frame; yield return 0 waits one
            // frame, the same as null.
            while (!errorWindow.closeClicked)
                yield return 0;

            errorWindow.gameObject.SetActive(false);

            endModalWindow();
        }
    }
    
    /// <summary>
    /// Displays update confirmation window
    /// </summary>
    /// <returns></returns>
    public IEnumerator displayUpdateConfirmation()
    {
        if (updateWindow)
        {
            beginModalWindow();

            // The previous answer is cleared so that only this dialog's response is read below.
            updateAccepted = false;
            updateWindow.reset(mostRecentVersion);
            updateWindow.gameObject.SetActive(true);
            updateWindow.setFocusTo();

            while (!updateWindow.responseReceived)
                yield return 0;

            updateAccepted = updateWindow.updateAccepted;

            // Quit is requested before the window is hidden. Outside a player build,
            // Application.Quit is ignored and the rest of the method still runs.
            if (!updateWindow.updateAccepted && quitIfNotUpdated)
                Application.Quit();

            updateWindow.gameObject.SetActive(false);

            endModalWindow();
        }
    }

    /// <summary>
    /// Contains core logic for downloading updates
    /// </summary>
    /// <returns></returns>
    public IEnumerator updateDownloadCore(bool useUi)
    {
        // first, check updates
        setUpdateStatus("Checking new version...");

        // The check always runs again, even if beginUpdateCheck has already filled
        // mostRecentVersion.
        yield return updateCheckCore();

        // in no updates are available, exit now
        if (!updatesAvailable)
        {
            setLogMessage(string.Format("No updates available. Most recent version: {0}", currentVersion));
            yield break;
        }

        // if ui window is required to confirm the update installation,
        // and user has NOT approved it, exit now
        if (useUi)
        {
            // Only the UI path asks for confirmation. The non-UI path downloads without asking.
            yield return displayUpdateConfirmation();

            if (!updateAccepted)
                yield break;
        }

        // The version is copied because mostRecentVersion is a public field and the following
        // yields give other code a chance to change it.
        var actualVer = mostRecentVersion;

        var fileName = string.Format("{0}{1}", basePackageName, getPlatformPackageExtension());

        // if updater is required to open an URL in a browser, do not proceed with update!
        if (onlyOpenUpdatesInBrowser)
        {
            setUpdateStatus("Opening installation file in a browser");

            // Only servers[0] is used here, with no fallback to the other servers.
            string remoteUrl = getServerFilePath(servers[0], fileName, actualVer);

            Application.OpenURL(remoteUrl);

            yield break;
        }

        // construct plaform-dependent file name
        var relFilePath = string.Format("{0}/{1}", actualVer, fileName);

        var holder = new ServerByteRequestResult();

        setUpdateStatus(string.Format("Downloadig version {0} for {1}", actualVer, getPlatformName()));

        yield return getServerBytes(relFilePath, holder, useUi);

        if (!holder.success)
        {
            var err = "";

            if (string.IsNullOrEmpty(holder.log))
            {
                err = string.Format("Could not download file {0}", relFilePath);
            }
            else err = string.Format("Could not download file {0}: {1}", relFilePath, holder.log);

            setUpdateStatus(err);
            setErrorMessage(err);

            if (useUi)
            {
                yield return displayErrorMessage(err);
            } 
            
            // Termination also applies to a failed download, but only after the error window has
            // been closed.
            if (terminateAfterUpdate)
                Application.Quit();

            yield break;
        }

        var bufDir = getDownloadFolderPath();
        var savedFile = System.IO.Path.Combine(bufDir, fileName);

        setUpdateStatus(string.Format("Saving file to {0}", savedFile));

        string lastErr = "";

        try
        {
            // WriteAllBytes replaces any file of the same name. The name does not include the
            // version, so each download overwrites the previous package.
            System.IO.File.WriteAllBytes(savedFile, holder.bytes);
        }
        catch(System.Exception e)
        {
            lastErr = string.Format("Exception caught while saving file: {0}, {1}", e.Message, e.StackTrace);

            setUpdateStatus(lastErr);
            setErrorMessage(lastErr);
        }

        // Unlike a failed download, a failed save returns without quitting, even when
        // terminateAfterUpdate is set.
        if (!string.IsNullOrEmpty(lastErr))
        {
            if (useUi)
            {
                yield return displayErrorMessage(lastErr);
            } 

            yield break;
        }

        setUpdateStatus("Opening new version file");

        // This hands the file to the OS and returns immediately, so "Update complete" means the
        // package was opened, not installed.
        openDownloadedFile(savedFile);

        setUpdateStatus("Update complete");

        if (terminateAfterUpdate)
            Application.Quit();
    }

    /// <summary>
    /// Updates checker. It first checks versioning file and downloads correct build for current OS.
    /// After that it tries to open the downloaded file.
    /// </summary>
    /// <returns></returns>
    public IEnumerator updateDownloadCoroutine()
    {
        using (var coroutineGuard = new CoroutineGuard(this))
        {
            yield return updateDownloadCore(false);
        }
    }

    public IEnumerator uiUpdateCoroutine()
    {
        using (var coroutineGuard = new CoroutineGuard(this))
        {
            yield return updateDownloadCore(true);
        }
    }

    private void showWindow<C>(C window, bool visible) where C : MonoBehaviour
    {
        // An unassigned or destroyed window is ignored, so every UI reference may be left empty.
        if (!window)
            return;

        window.gameObject.SetActive(visible);
    }
    private void showWindow(GameObject window, bool visible)
    {
        if (!window)
            return;

        window.SetActive(visible);
    }

    // Start is called before the first frame update
    void Start()
    {
        if (versionDisplay)
            versionDisplay.text = string.Format("Current version: {0}", currentVersion);

        if (autoDownloadUpdates)
            beginUiUpdateDownload();
        else if (autoCheckUpdates)
            beginUpdateCheck();

        // The windows are hidden only after the auto update or check has been started. That
        // coroutine shows no window until its first server request has been awaited, so this
        // hiding never closes a window it opened.
        showWindow<ErrorWindow>(errorWindow, false);
        showWindow<UpdateWindow>(updateWindow, false);
        showWindow<DownloadWindow>(downloadWindow, false);

        showWindow(blockScreen, false);
    }
}
