/*
 * Replaces toolbar-tool and button icons with images that ImageHelper loads from named resources.
 * Each map entry pairs an item code with a resource name; for every item that exists, the base
 * image goes to the normal appearance and a resource with the "_Fill" suffix, if found, goes to
 * the hot-track and pressed appearances. Client.Globals.InteropMode picks the resource set: BS4
 * uses ToolBar1C, any other mode uses ToolBar. The toolbar methods differ in map and sizing: one
 * uses the built-in map with fixed pixel sizes, the other a caller's map sized from the manager.
 */
using Common.UI;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Infragistics.Documents.Excel;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZvitInterface;
using ZvitShared;

namespace ZvitClientInterface
{
	public static class MenuUtils
	{
        /// <summary>
        /// Item codes exposed as public static fields that are not readonly, so an assignment
        /// anywhere changes the value every later reader sees.
        /// </summary>
        public static string BTN_MAIL = @"btnMailMsgs";
        public static string BTN_REG_LIMIT = @"reglimit";
        public static string BTN_EXCISE_SPOILER = @"exciseSpoiler";
        public static string BTN_ADMREG_INFO = @"amdreginfo";
        public static string BTN_OPEN_EVAL = @"openEval";
        public static string WEB_CHAT = @"web_chat";

        /// <summary>
        /// Словарь соответствия для меню (Кнопки/Элементы) со старыми иконками
        /// - ключ в словаре - code элемента
        /// - значение в словаре - имя ресурса SVG для элемента
        /// </summary>
        private static Dictionary<string, string> _newRes = new Dictionary<string, string>() {
            { @"btnAdd", @"create" },
            { @"btnEdit", @"open" },
            { @"btnDelete", @"del" },
            { @"btnDel", @"del" },
            { @"btnFind", @"find" },
            { @"btnFilterOn", @"filter_on" },
            { @"btnFilterOff", @"filter_off" },
            { @"LoadCert", @"add_item" },
            { @"DelCert", @"delete_item" },
            { @"SetFilter", @"filter_on" },
            { @"DelFilter", @"filter_off" },
            { @"LoadFromInternet", @"update_patch" },
            { @"add", @"create" },
            { @"edit", @"open" },
            { @"del", @"del" },
            { @"add_rec", @"add_item" },
            { @"edit_rec", @"edit_item" },
            { @"del_rec", @"delete_item" },
            { @"find", @"find" },
            { @"copy", @"item4" },
            { @"filter_on", @"filter_on" },
            { @"filter_off", @"filter_off" },
            { @"addGrp", @"create" },
            { @"editGrp", @"open" },
            { @"delGrp", @"del" },
            { @"tsbtnAdd", @"add_item" },
            { @"tsbtnEdit", @"edit_item" },
            { @"tsbtnDelete", @"delete_item" },
            { @"tsbtnFilterOn", @"filter_on" },
            { @"tsbtnFilterOff", @"filter_off" },
            { @"ubtnPrint", @"print" },
            { @"ubtnSave", @"save" },
            { @"ubtnExportWord", @"itemWord1" },
            { @"print", @"print" },
            { @"resendkvt", @"resend" },
            { @"export", @"save" },
            { @"save", @"save" },
            { @"sendKvtAgain", @"resend" },
            { @"btnRefresh", @"reload" },
            { @"btnChkContrAgent", @"fill" },
            { @"sign_check", @"signcheck" },
            { "BtShowBlank", "Blank" },
            { @"btnProperty", "properties" },
            { @"btUpdPtnDFInfo", "item98" },
            { @"btUpdPartnInfo", "fill" },
            { @"bnSetDFDenied", "item123" },
            { @"tsbtnProperty", "properties" },
            { @"btnExport", "uni_export" },
            { @"btnImport", "uni_import" },
            { @"ubtnWord", "itemWord1" },
        };

        /// <summary>
        /// Привести согласно дизайн-гайда старые иконки меню (Кнопки/Элемненты)
        /// </summary>
        /// <param name="tbManager">Менеджер ToolBar-а</param>
        /// <param name="isLarge">Большие или маленькие иконки</param>
        public static void ChangeImagesForToolBarOld(UltraToolbarsManager tbManager, bool isLarge = false)
        {
            // In BS4 mode small images are loaded with GetBitmap at 16 px and large ones rendered
            // from SVG at 36 px; the else branch renders both sizes from SVG at 36 px.
            if (Client.Globals.InteropMode == PrgInteropMode.BS4)
            {
                // Walks the whole built-in map against one manager; a manager holding only some of
                // the codes gets just those updated.
                foreach (var re in _newRes)
                {
                    // - ключ в словаре - code элемента
                    // - значение в словаре - имя ресурса SVG для элемента
                    if (tbManager.Tools.IndexOf(re.Key) >= 0)
                    {
                        // SharedProps holds the appearance shared by all instances of the tool, so
                        // one assignment updates the tool wherever it is placed.
                        var tools = tbManager.Tools[re.Key].SharedProps;
                        Image image = ImageHelper.GetBitmap(ImageHelper.ResTp.ToolBar1C, re.Value, 16);
                        // When the base image is missing the fill variant is not tried and the
                        // tool keeps its current small images.
                        if (image != null)
                        {
                            tools.AppearancesSmall.Appearance.Image = image;
                            // The fill resource name is the base name plus "_Fill", e.g. "del"
                            // becomes "del_Fill"; if absent, hot-track and pressed keep their
                            // previous images.
                            Image imageFill = ImageHelper.GetBitmap(ImageHelper.ResTp.ToolBar1C, re.Value + "_Fill", 16);
                            if (imageFill != null)
                            {
                                tools.AppearancesSmall.HotTrackAppearance.Image = imageFill;
                                tools.AppearancesSmall.PressedAppearance.Image = imageFill;
                            }
                        }
                        // The large set is attempted whether or not the small image was found,
                        // using a separate 36 px render.
                        if (isLarge)
                        {
                            Image image_l = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar1C, re.Value, 36);
                            if (image_l != null)
                            {
                                tools.AppearancesLarge.Appearance.Image = image_l;
                                Image imageFill_l = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar1C, re.Value + "_Fill", 36);
                                if (imageFill_l != null)
                                {
                                    tools.AppearancesLarge.HotTrackAppearance.Image = imageFill_l;
                                    tools.AppearancesLarge.PressedAppearance.Image = imageFill_l;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Outside BS4 mode the same map is applied from the ToolBar resource set.
                foreach (var re in _newRes)
                {
                    // - ключ в словаре - code элемента
                    // - значение в словаре - имя ресурса SVG для элемента
                    if (tbManager.Tools.IndexOf(re.Key) >= 0)
                    {
                        var tools = tbManager.Tools[re.Key].SharedProps;
                        // Here the small appearance also gets a 36 px SVG render, the same size
                        // used for the large one.
                        Image image = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar, re.Value, 36);
                        if (image != null)
                        {
                            tools.AppearancesSmall.Appearance.Image = image;
                            Image imageFill = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar, re.Value + "_Fill", 36);
                            if (imageFill != null)
                            {
                                tools.AppearancesSmall.HotTrackAppearance.Image = imageFill;
                                tools.AppearancesSmall.PressedAppearance.Image = imageFill;
                            }
                        }
                        if (isLarge)
                        {
                            Image image_l = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar, re.Value, 36);
                            if (image_l != null)
                            {
                                tools.AppearancesLarge.Appearance.Image = image_l;
                                Image imageFill_l = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar, re.Value + "_Fill", 36);
                                if (imageFill_l != null)
                                {
                                    tools.AppearancesLarge.HotTrackAppearance.Image = imageFill_l;
                                    tools.AppearancesLarge.PressedAppearance.Image = imageFill_l;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Меняет иконки у элементов меню (toolbar) по словарю customRes
        /// </summary>
        /// <param name="tbManager"> Менеджер меню</param>
        /// <param name="customRes"> Словарь ресурсов: key - code эл-та меню, value - имя ресурса SVG</param>
        /// <param name="isLarge"> Заменять большие иконки </param>
        public static void ChangeImagesForToolBar(UltraToolbarsManager tbManager, Dictionary<string, string> customRes, bool isLarge = false)
        {
            // A null or empty map leaves the toolbar unchanged.
            if (customRes == null || customRes.Count == 0)
                return;

            if (Client.Globals.InteropMode == PrgInteropMode.BS4)
            {
                // Pixel sizes come from the width of the manager's image sizes, e.g.
                // ImageSizeSmall of 16x16 asks for 16 px images.
                int small_heigth = tbManager.ImageSizeSmall.Width;
                int big_heigth = tbManager.ImageSizeLarge.Width;

                foreach (var re in customRes)
                {
                    // - ключ в словаре - code элемента
                    // - значение в словаре - имя ресурса SVG для элемента
                    if (tbManager.Tools.IndexOf(re.Key) >= 0)
                    {
                        var tools = tbManager.Tools[re.Key].SharedProps;
                        // In BS4 mode the small base image comes from GetBitmap, while its fill
                        // variant and both large images are rendered from SVG.
                        Image image = ImageHelper.GetBitmap(ImageHelper.ResTp.ToolBar1C, re.Value, small_heigth);
                        if (image != null)
                        {
                            tools.AppearancesSmall.Appearance.Image = image;
                            Image imageFill = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar1C, re.Value + "_Fill", small_heigth);
                            if (imageFill != null)
                            {
                                tools.AppearancesSmall.HotTrackAppearance.Image = imageFill;
                                tools.AppearancesSmall.PressedAppearance.Image = imageFill;
                            }
                        }
                        // Large images are replaced only on request, at the manager's large image
                        // size.
                        if (isLarge)
                        {
                            Image image_l = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar1C, re.Value, big_heigth);
                            if (image_l != null)
                            {
                                tools.AppearancesLarge.Appearance.Image = image_l;
                                Image imageFill_l = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar1C, re.Value + "_Fill", big_heigth);
                                if (imageFill_l != null)
                                {
                                    tools.AppearancesLarge.HotTrackAppearance.Image = imageFill_l;
                                    tools.AppearancesLarge.PressedAppearance.Image = imageFill_l;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Same sizing rule as the BS4 branch: widths of the manager's small and large
                // image sizes.
                int small_heigth = tbManager.ImageSizeSmall.Width;
                int big_heigth = tbManager.ImageSizeLarge.Width;

                // Меняем иконки в меню
                foreach (var re in customRes)
                {
                    // IndexOf is -1 for a code the manager lacks, so map entries for absent tools
                    // are skipped.
                    if (tbManager.Tools.IndexOf(re.Key) >= 0)
                    {
                        var tools = tbManager.Tools[re.Key].SharedProps;
                        // In this mode every image, small and large, is rendered from the ToolBar
                        // SVG set.
                        Image image = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar, re.Value, small_heigth);
                        if (image != null)
                        {
                            tools.AppearancesSmall.Appearance.Image = image;
                            Image imageFill = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar, re.Value + "_Fill", small_heigth);
                            if (imageFill != null)
                            {
                                tools.AppearancesSmall.HotTrackAppearance.Image = imageFill;
                                tools.AppearancesSmall.PressedAppearance.Image = imageFill;
                            }
                        }
                        if (isLarge)
                        {
                            Image image_l = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar, re.Value, big_heigth);
                            if (image_l != null)
                            {
                                tools.AppearancesLarge.Appearance.Image = image_l;
                                Image imageFill_l = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar, re.Value + "_Fill", big_heigth);
                                if (imageFill_l != null)
                                {
                                    tools.AppearancesLarge.HotTrackAppearance.Image = imageFill_l;
                                    tools.AppearancesLarge.PressedAppearance.Image = imageFill_l;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Меняет иконки у кнопок
        /// </summary>
        /// <param name="buttons">коллекция кнопок </param>
        /// <param name="customRes">Словарь ресурсов: key - code к-ки меню, value - имя ресурса SVG</param>
        /// <param name="isLarge">Заменять большие иконки</param>
        public static void ChangeImagesForButtons(IEnumerable<Infragistics.Win.Misc.UltraButton> buttons, Dictionary<string, string> customRes, bool isLarge = false)
        {
            // A null collection or an empty map returns before any button is touched.
            if (buttons == null)
                return;
            if (customRes == null || customRes.Count == 0)
                return;

            foreach (UltraButton btn in buttons)
            {
                // Null entries in the sequence are skipped rather than dereferenced.
                if (btn is null)
                    continue;

                // Buttons are matched by their control Name, while toolbar tools are matched by
                // tool key.
                var arg = btn.Name;

                if (customRes.TryGetValue(arg, out string resourceKey))
                {
                    ApplyImagesToButton(btn, resourceKey);

                    if (isLarge)
                        ApplyImagesToButton(btn, resourceKey);
                }
            }
        }

        /// <summary>
        /// Loads a button's images from the ToolBar resource set in every interop mode, sized to
        /// the button's ImageSize height.
        /// </summary>
        private static void ApplyImagesToButton(UltraButton btn, string resourceKey)
        {
            // The height is the pixel size requested, e.g. an ImageSize of 24x24 requests 24 px
            // renders.
            int height = btn.ImageSize.Height;

            var image = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar, resourceKey, height);

            // A missing base resource leaves the button's existing images in place and skips the
            // fill lookup.
            if (image == null)
                return;

            btn.Appearance.Image = image;

            var imageFill = ImageHelper.GetBitmapFromSvg(ImageHelper.ResTp.ToolBar, resourceKey + "_Fill", height);

            // Without a fill variant the hot-track and pressed images stay as they were.
            if (imageFill == null)
                return;

            btn.HotTrackAppearance.Image = imageFill;
            btn.PressedAppearance.Image = imageFill;
        }
    }
}
