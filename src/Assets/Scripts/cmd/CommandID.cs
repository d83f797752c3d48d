namespace Assets.Scripts.cmd
{
	/// <summary>
	/// Each id is the number of its message (CMD_REQ_n / CMD_RES_n); a reply comes back under the id of its request.
	/// </summary>
	public static class CommandID
	{
		public const int TEST = 99;
		public const int VERIFICATION = 100;
		public const int FRIEND_LIST = 102;
		public const int SIGN = 103;
		public const int MAIL_GET = 104;
		public const int REQUEST_ENERGY = 105;
		public const int MAIL_OPERATE = 106;
		public const int UPLOAD_DATA = 115;
		public const int FRIEND_RANK_GET = 117;
		public const int NEED_HELP = 120;
		public const int GET_HELP_FRIENDS = 121;
	}
}
