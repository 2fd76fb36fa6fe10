using System.Drawing;
using ZvitClientInterface.Client;
using ZvitInterface;

namespace ZvitClientInterface
{
    // класс заготовок цветов системы
    public static class ZvitColors
    {
        // цвета записей
        // ---------------------------------------
        public static Color RecError  { get { return Color.Red; } }       // запись откатана по ошибке
        /// <summary>
        /// Some states share a colour: Import and SysRecord are both Blue, NotUsed and Consoled are
        /// both Gray. The colour alone cannot tell them apart.
        /// </summary>
        public static Color RecCopy   { get { return Color.DarkGreen; } } // копия записи        
        public static Color RecImport { get { return Color.Blue; } } // запись создана по импорту
        public static Color RecSysRecord { get { return Color.Blue; } } // системная запись 
        public static Color RecNotUsed { get { return Color.Gray; } } // неиспользуемая запись
        public static Color RecConsoled { get { return Color.Gray; } } // конс. запись
        public static Color RecTest { get { return Color.PapayaWhip; } } // тестовая запись 



        // цвета для оформления формы
        public readonly static Color BaseGray = Color.FromArgb(211, 211, 211); // базовый серый цвет для границ
        public readonly static Color LightGray = Color.FromArgb(226, 232, 240);  // светло голубй серый цвет элементов 
        public static Color BaseColor
        {
            get
            {
                // Only Dev mode gets the light blue-grey, the same RGB as LightGray. Every other
                // mode gets BaseGray.
                if (Globals.InteropMode != PrgInteropMode.Dev) { return BaseGray; }

                return Color.FromArgb(226, 232, 240);
            }
        }



        /// <summary>
        /// This field is not readonly, so assigning it anywhere changes it for every user of it.
        /// </summary>
        public static Color SelectedRowColor = ColorTranslator.FromHtml("#FFF0BD");  

    }
}
