/*
 * Holds constant strings for a warning about a missing runtime component: two identifier strings,
 * plus the Ukrainian title, heading and body texts.
 */
namespace ZvitClientInterface.Const
{
	public class InstMsgs
	{
		public const string ConfNet = "Dsktop6RuntimeAbsentWarning";
		public const string ConfLastShowTime = "msgLastShowTime";

		public const string Uvaga = "Увага!";

		public const string MsgComponMissing = "Компонент відсутній";
		public const string MsgNeedToInstall = "Для роботи майбутніх версій програми потрібно встановити:";		
		public const string MsgInstallBefore = "Встановіть їх заздалегідь, щоб уникнути зупинки роботи програми";
	}
}
