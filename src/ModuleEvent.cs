/// <summary>
/// Names the events that go through EventDispatcher: listeners register under these strings, and
/// senders set the same string as eventName. The fields are static but neither readonly nor const,
/// so any code that reads them gets whatever value they hold at that moment. MainWorldController
/// sets the literal "open_panel" instead of OPEN_PANEL, so that value must stay equal for
/// MainController.OnOpenPanel to receive those requests. PLAYER_CHANGE feeds the user-info
/// displays, SING_INFO_BACK carries the sign reply, and ON_WORLD_OPEN reveals a newly opened world.
/// </summary>
public class ModuleEvent
{
    public static string PLAYER_CHANGE = "player_change";                   //玩家数据改变事件
    public static string ITEM_CHANGE = "item_change";                       //道具数据改变事件
    public static string FRIEND_CHANGE = "friend_change";                   //好友数据改变
    public static string FIND_FRIEND_CHANGE = "find_friend_change";         //查找好友数据改变 
    public static string AUTO_FIND_FRIEND_CHANGE = "auto_find_friend_change";       //自动添加好友数据改变
    public static string FRIEND_RANK_CHANGE = "friend_rank_change";         //好友排行数据改变
    public static string MAIL_LIST = "mail_list";                           //邮箱列表
    public static string MAIL_LIST_DB = "mail_list_db";                     //邮箱列表数据库
    public static string MAIL_COUNT_CHANGED = "mail_count_changed";         //邮箱未读条数
    public static string MAIL_OPERATE = "mail_operate";                     //邮箱操作事件
    public static string MEDAL_LIST = "medal_list";                         //勋章邮箱列表
    public static string MEDAL_LIST_DB = "medal_list_db";                   //勋章列表数据库
    public static string SING_INFO_BACK = "sing_info_back";                 //签到信息返回通知
    public static string BATTLE_ON_ROUND = "battle_on_round";               //战斗发消息通知
    public static string GET_HELP_FRIENDS = "get_help_friends";             //获取开启世界的帮助请求
    public static string ON_WORLD_OPEN = "on_world_open";                   //开启世界
    public static string NEED_HELP_BACK = "need_help_back";                 //通知好友获取个性化解锁需要帮助
    public static string NETDISCONNECTED = "NETDISCONNECTED";               //网络中断
    public static string OPEN_PANEL = "open_panel";                         //打开界面通知
    public static string CHECK_SHOW_HAND = "check_show_hand";               //检查是否显示手指
    public static string CLOSE_SHOW_HAND = "close_show_hand";               //关闭手指提示
    public static string SET_BATTLE_CAT = "set_battle_cat";                 //设置出战猫咪
    public static string PAY_RESULT = "pay_result";                         //付费结果
    public static string BATTLE_CHANGE = "battle_change";                   //出战猫咪修改
}
