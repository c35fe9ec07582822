using UnityEngine;

/// <summary>
/// Endpoint addresses. All of them except VersionURL are joined to HTTP_URL at compile time, so
/// callers must be rebuilt after a change.
/// </summary>
public class HTTPCode
{

    /// <summary>
    /// Points to a different host than HTTP_URL.
    /// </summary>
    public const string VersionURL = "http://updates.example/MobileClient/GetAibookVersion";

    /// <summary>
    /// 登录域名
    /// </summary>
    public const string HTTP_URL = "https://testapi.example/";

    /// <summary>
    /// 检查token
    /// </summary>
    public const string GET_USER_CHECKTOKEN = HTTP_URL + "/User/CheckToken";

    /// <summary>
    /// 注册账户
    /// </summary>
    public const string GET_USER_REGISTER = HTTP_URL + "/User/Register";

    /// <summary>
    /// 登录账户
    /// </summary>
    public const string GET_USER_LOGIN = HTTP_URL + "/User/Login";

    /// <summary>
    /// 登录验证码
    /// </summary>
    public const string GET_USER_LOGINCODE = HTTP_URL + "/User/LoginCode";

    /// <summary>
    /// 检查账户是否存在
    /// </summary>
    public const string GET_USER_CHECKPHONE = HTTP_URL + "/User/CheckPhone";

    /// <summary>
    /// 检查用户名
    /// </summary>
    public const string GET_USER_CHECKUSERNAME = HTTP_URL + "/User/CheckUserName";

    /// <summary>
    /// 获取运营配置项内容
    /// </summary>
    public const string GET_CATEGORY_GETDATA = HTTP_URL + "/Category/GetData";

    /// <summary>
    /// 获取电子书页面简介
    /// </summary>
    public const string GET_BOOK_GETBOOK = HTTP_URL + "/Book/GetBook";

    /// <summary>
    /// 获取图书章节数据列表
    /// </summary>
    public const string GET_BOOKDIR_GETBOOKDIR = HTTP_URL + "/BookDir/GetBookDir";

    /// <summary>
    /// 异步上传
    /// </summary>
    public const string UPLOADING_USERCARD = HTTP_URL + "/Media/AsyncUpload";

    /// <summary>
    /// 获取学校列表
    /// </summary>
    public const string GET_USERINFO_SCHOOLLIST = HTTP_URL + "/Department/GetList";

    /// <summary>
    /// 获取用户角色
    /// </summary>
    public const string GET_USERINFO_ROLE = HTTP_URL + "/User/GetRole";

    /// <summary>
    /// 修改个人信息
    /// </summary>
    public const string GET_USERINFO_UPDATEINFO = HTTP_URL + "/User/UpdateInfo";

    /// <summary>
    /// 获取学习进度
    /// </summary>
    public const string GET_USERINFO_LEARNPROGRESS = HTTP_URL + "/User/LearnProgress";

    /// <summary>
    /// 获取收藏列表
    /// </summary>
    public const string GET_USERINFO_COLLECTION = HTTP_URL + "/User/GetMyCollection";

    /// <summary>
    /// 重置密码
    /// </summary>
    public const string GET_USERINFO_RESETPASSWORD = HTTP_URL + "/User/ChangePassword";

    /// <summary>
    /// 检查手机号是否存在
    /// </summary>
    public const string GET_USERINFO_VALIDATEPHONEASYNC = HTTP_URL + "/User/ValidatePhoneAsync";

    public const string GET_USERINFO_VALIDINVITECODE = HTTP_URL + "/User/ValidInviteCode";
    /// <summary>
    /// 知识点JSON
    /// </summary>
    public const string GET_BOOKNODE_KNOWLEDGEDATA = HTTP_URL + "/BookNode/GetJsonData";

    /// <summary>
    /// 创建新闻评论
    /// </summary>
    public const string GET_NEWSCOMMENT_NEWSCOMMENTADD = HTTP_URL + "/NewsComment/NewsCommentAdd";

    /// <summary>
    /// 提交意见反馈
    /// </summary>
    public const string GET_BOOKNODE_SUBMITCOMMENT = HTTP_URL + "/BookNode/SubmitComment";

    /// <summary>
    /// 根据图片获取单条JSON信息
    /// </summary>
    public const string GET_BOOKNODE_KNOWLEDGEBYIMGNAME = HTTP_URL + "/BookNode/GetKnowledgeByImgName";

    /// <summary>
    /// 获取所有知识点AR信息
    /// </summary>
    public const string GET_BOOKNODE_ALLBOOKNODESARINFO = HTTP_URL + "/BookNode/GetAllBookNodesARInfo";

    /// <summary>
    /// 获取知识点关联的资源
    /// </summary>
    public const string GET_BOOKNODE_BOOKNODEKEYNAME = HTTP_URL + "/BookNode/GetBookNodeKeyName";

    /// <summary>
    /// 用户重置密码接口
    /// </summary>
    public const string GET_USER_RESETPASSWORD = HTTP_URL + "/User/ResetPassword";

    /// <summary>
    /// 验证短信验证码
    /// </summary>
    public const string GET_USER_CHECKSMSCODE = HTTP_URL + "/User/CheckSmsCode";

    /// <summary>
    /// 默认预购订单接口
    /// </summary>
    public const string GET_BUY_BOOK = HTTP_URL + "/Buy/Book";

    /// <summary>
    /// 获取订单结果
    /// </summary>
    public const string GET_ORDER_TAKEDETAILS = HTTP_URL + "/Order/TakeDetails";

    /// <summary>
    /// 取消订单
    /// </summary>
    public const string GET_ORDER_CANCELORDER = HTTP_URL + "/Order/CancelOrder";

    /// <summary>
    /// 获取支付二维码
    /// </summary>
    public const string GET_PLUGINS_PAYMENT = HTTP_URL + "/buy/GetBarCode";

    /// <summary>
    /// 获取订单列表
    /// </summary>
    public const string GET_ORDER_LIST = HTTP_URL + "/Order/GetList";

    /// <summary>
    /// 验证旧密码
    /// </summary>
    public const string GET_USER_CHECKOLDPWD = HTTP_URL + "/User/CheckOldPwd";

    /// <summary>
    /// 添加知识点到收藏
    /// </summary>
    public const string GET_BOOKNODE_ADDBOOKNODETOMYFAVOR = HTTP_URL + "/BookNode/AddBookNodeToMyFavor";

    /// <summary>
    /// 取消知识点收藏
    /// </summary>
    public const string GET_BOOKNODE_CANCELBOOKNODEFAVOR = HTTP_URL + "/BookNode/CancelBookNodeFavor";

    /// <summary>
    /// 阅读知识点开始时间上报
    /// </summary>
    public const string GET_BOOKNODE_READNODESTART = HTTP_URL + "/BookNode/ReadNodeStart";

    /// <summary>
    /// 阅读知识点结束时间上报
    /// </summary>
    public const string GET_BOOKNODE_READNODEEND = HTTP_URL + "/BookNode/ReadNodeEnd";

    /// <summary>
    /// 未登录下激活电子书
    /// </summary>
    public const string GET_BOOK_ACTIVATE = HTTP_URL + "/Book/Activate";

    /// <summary>
    /// 获取省份信息
    /// </summary>
    public const string GET_PROVICES = HTTP_URL + "/AddressManager/GetProvices";

    /// <summary>
    /// 获取城市级联地址数据
    /// </summary>
    public const string GET_CITIES = HTTP_URL + "/AddressManager/GetCities";

    /// <summary>
    /// 获取年级列表
    /// </summary>
    public const string GET_SCHOOL_GRADES = HTTP_URL + "/Grade/GetList";

    /// <summary>
    /// 终端启动上报接口
    /// </summary>
    public const string GET_TERMINAL_APPSTART = HTTP_URL + "/Report/TerminalAppStart";

    /// <summary>
    /// 终端启动关闭上报
    /// </summary>
    public const string GET_TERMINAL_APPEND= HTTP_URL + "/Report/TerminalAppStartEnd";

    /// <summary>
    /// 终端用户使用关闭上报
    /// </summary>
    public const string GET_USE_APPEND = HTTP_URL + "/Report/CustomerUseAppEnd";

    /// <summary>
    /// 获取用户使用开始ID
    /// </summary>
    public const string GET_USE_APPSTART = HTTP_URL + "/Report/CustomerUseAppStart";

    public const string GET_VAlID_TEACHERINVITECODE = HTTP_URL + "/User/ValidTeacherInviteCode";

    /// <summary>
    /// 获取pc的广告接口
    /// </summary>
    public const string GET_ADV_PAGEADV = HTTP_URL + "/Adv/GetPageAdv";


    /// <summary>
    /// Callers append the version value after the trailing equals sign; this path has no leading
    /// slash, unlike the others.
    /// </summary>
    public const string GET_VERSION_DEC = HTTP_URL + "VersionDesc/GetNewest?version=";

    /// <summary>
    /// 保存记忆模式
    /// </summary>
    public const string GET_DISPLAY_MODEL = HTTP_URL + "/user/SettingDisplayModel";

}
