using UnityEngine;

/// <summary>
/// Integer codes for payment channels; values are fixed and not contiguous, so 8 and 12 are unused.
/// </summary>
public class PayTypeDef : MonoBehaviour
{
    /// <summary>
    /// 免费
    /// </summary>
    public const int PAY_TYPE_Free = -1;

    /// <summary>
    /// 0网页体验
    /// </summary>
    public const int PAY_TYPE_NOFEE = 0;
    /// <summary>
    /// FreeLayout:1QPAY
    /// </summary>
    public const int PAY_TYPE_QPAY = 1;
    /// <summary>
    /// FreeLayout:2MM
    /// </summary>
    public const int PAY_TYPE_MM = 2;
    /// <summary>
    /// FreeLayout:3CMGAME
    /// </summary>
    public const int PAY_TYPE_CMGAME = 3;
    /// <summary>
    /// FreeLayout:4联通沃商店
    /// </summary>
    public const int PAY_TYPE_UNI = 4;
    /// <summary>
    /// FreeLayout:5联通联网
    /// </summary>
    public const int PAY_TYPE_UNIWo = 5;
    /// <summary>
    /// FreeLayout:6电信点深SDK
    /// </summary>
    public const int PAY_TYPE_CTEStore = 6;
    /// <summary>
    /// FreeLayout:7爱游戏
    /// </summary>
    public const int PAY_TYPE_Egame = 7;
    /// <summary>
    /// FreeLayout:9天翼爱游戏 
    /// </summary>
    public const int PAY_TYPE_Telecom = 9;
    /// <summary>
    /// FreeLayout:10支付宝
    /// </summary>
    public const int PAY_TYPE_AliPay = 10;
    /// <summary>
    /// FreeLayout:11微信支付
    /// </summary>
    public const int PAY_TYPE_WXPay = 11;
    /// <summary>
    /// FreeLayout:13网银
    /// </summary>
    public const int PAY_TYPE_NetPay = 13;

    /// <summary>
    /// Android:100阿米果
    /// </summary>
    public const int PAY_TYPE_Amigo = 100;
    /// <summary>
    /// Android:101多酷
    /// </summary>
    public const int PAY_TYPE_Duoku = 101;
    /// <summary>
    /// Android:102酷狗
    /// </summary>
    public const int PAY_TYPE_Kugou = 102;
    /// <summary>
    /// Android:103奇虎
    /// </summary>
    public const int PAY_TYPE_360 = 103;
    /// <summary>
    /// Android:104OPPO
    /// </summary>
    public const int PAY_TYPE_OPPO = 104;
    /// <summary>
    /// Android:105安智
    /// </summary>
    public const int PAY_TYPE_Anzhi = 105;
    /// <summary>
    /// Android:106小米
    /// </summary>
    public const int PAY_TYPE_Mi = 106;

    /// <summary>
    /// Android:107VIVO
    /// </summary>
    public const int PAY_TYPE_Vivo = 107;

    /// <summary>
    /// Android:108MiWeChat
    /// </summary>
    public const int PAY_TYPE_MiWeChat = 108;

    /// <summary>
    /// Android:109魅族
    /// </summary>
    public const int PAY_TYPE_Meizu = 109;

    /// <summary>
    /// Android;110UC
    /// </summary>
    public const int PAY_TYPE_UC = 110;
    
    /// <summary>
    ///Android:Midas
    /// </summary>
    public const int PAY_TYPE_Midas = 111;

    /// <summary>
    /// Android:113华为
    /// </summary>
    public const int PAY_TYPE_Huawei = 113;
    
    /// <summary>
    /// Google Play sits at 112 between Midas (111) and Huawei (113), so the declaration order does
    /// not follow the numbers.
    /// </summary>
    public const int PAY_TYPE_GooglePlay = 112;

    /// <summary>
    /// Codes from 114 up continue the Android channel range that starts at 100.
    /// </summary>
    public const int PAY_TYPE_YSDK = 114;
    
    public const int PAY_TYPE_COOLPAD = 115;
    
    public const int PAY_TYPE_AliGame = 116;
}
