using System.Windows.Forms;
using DMF.Data.DataSetConverter;
using ZvitData;
using ZvitInterface;
using DMF.Document.Script.VB;
using ZvitClientInterface.Client;
using DMF.DocEngine.Data;

namespace ZvitClientInterface.Client
{
	public class BlankAccess
	{
		public static string BodyMsgText   = "Доступ до бланка заборонено";
		public static string HeaderMsgText = "Повідомлення";
		
		/// <summary>
		/// Role-based check for the current user and firm. Unlike CheckBlankAccess, administrators
		/// get no bypass here.
		/// </summary>
		public static bool IsBlankAccess(long formId, bool showMsg)
		{
			var hasAccess =
				ObjHelper.GetManageRolesData.IsBlankAccess(Globals.UserID, Globals.CurrentFirm, formId);
			
			// Both operands are plain bools already evaluated, so & gives the same result as &&.
			if (!hasAccess & showMsg)
			{
				MsgBox.Show(BodyMsgText, HeaderMsgText, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			return hasAccess;
		}

		/// <summary>
		/// Перевірка доступу до бланка
		/// </summary>
		/// <param name="formcode">Код бланка</param>
		/// <param name="showmsg">Відображати помилкове повідомлення</param>
		/// <returns>True - Доступ дозволено, False - Доступ заборонено</returns>
		public static bool CheckBlankAccess(long formcode, bool showmsg)
		{
			// Перевіряємо адміністратор чи ні
			if (ObjHelper.GetUser.CheckUserAdministrator(Globals.UserID))
			{
				// Administrators skip the per-form check and never see the denial message.
				return true;
			}

			// Перевіряємо доступ до бланка
			var result = ObjHelper.GetAccessToForms.GetAccessToForm(formcode, Globals.UserID, Globals.CurrentFirm);
			if (!result & showmsg)
			{
				MsgBox.Show("Відсутній доступ до бланку. Зверніться до адміністратора.");
			}
			return result;
		}
	}
}
