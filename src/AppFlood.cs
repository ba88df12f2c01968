/*
 * Wraps a native Android cross-promotion object through Unity's JNI bridge. init builds that
 * object once from the current Unity activity, the credentials, the AD_ALL ad mask and the given
 * orientation. It keeps the object in a static field that every other method calls into. init must
 * therefore run before showFullScreenAd, showPanel, setFullAdClosedDelegate or destroy, because
 * until then that field is null.
 */
using UnityEngine;

public class AppFlood
{
    private static string appId = "YOUR_APP_ID";
    private static string secretKey = "YOUR_SECRET_KEY";
    
    private static AndroidJavaObject crossPromotionObject;
    
    public static void init(int orientation)
    {
        // Attaches the calling thread to the Java VM so the JNI calls below can run on it.
        AndroidJNI.AttachCurrentThread();
    
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
            
            
            // The constructor arguments are matched by position, so their order must follow the
            // native constructor's parameters.
            crossPromotionObject = new AndroidJavaObject(
                "com.papaya.cross.promotion.CrossPromotion"
                , activity
                , appId
                ,secretKey
                , CrossPromotionConfig.AD_ALL
                , orientation
        );
    }
    
    
    public static void showFullScreenAd()
    {
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
            
            crossPromotionObject.Call("showFullScreenAd", activity);
    }
    
    public static void showPanel(int showType)
    {
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
            
            crossPromotionObject.Call("showPanel", activity, showType);
    }
    
    public static void setFullAdClosedDelegate(string obj, string callback)
    {
            crossPromotionObject.Call("setFullAdCloseDelegateForUnity", obj, callback);
    }
    
    public static void destroy()
    {
        crossPromotionObject.Call("destroy");
    }
    
    public class CrossPromotionConfig
    {
        public static int BANNER_MIDDLE = 11;
        public static int BANNER_SMALL = 12;
        public static int PANEL_LANDSCAPE = 20;
        public static int PANEL_PORTRAIT = 21;
    
        public static int AD_BANNER = 1;
        public static int AD_PANEL = 2;
        public static int AD_FULLSCREEN = 3;
        
        /// <summary>
        /// PANEL_TOP and AD_ALL have no initializer, so both hold 0, and init passes that 0 as the
        /// ad mask.
        /// </summary>
        public static int PANEL_TOP;
        public static int PANEL_BOTTOM = 1;
        
        public static int AD_ALL;
    }
    
}
