using System.Collections.Generic;
using System.Data;
using ZvitInterface;

namespace ZvitClientInterface.Interop1C
{
    /// <summary>
    /// Робота з сисемою 1С:Підприємство
    /// </summary>
    public interface IInterop1C
    {
        /// <summary>
        /// Чи Доступно лінкування з 1С
        /// </summary>
        bool Available { get; }
        /// <summary>
        /// Чи 1С в проф версії
        /// </summary>
        bool IsIsPro { get; }
        /// <summary>
        /// Загрузка фірм з 1С (оновлення довідника)
        /// </summary>
        void LoadFirmCard();
        /// <summary>
        /// Оновлення фірми з 1С
        /// </summary>
        void RefreshFirms();

        /// <summary>
        /// Повідомлення 1С про готовність документа
        /// </summary>
        /// <param name="docData">Інфо про документ</param>
        bool LoadDocument(ZDocumentImplData docData, DataTable addInfo);
        /// <summary>
        /// Повідомлення 1С, що почалась пакетна операція з документами
        /// </summary>
        void BeginRepGroup();
        /// <summary>
        /// Повідомлення 1С, що закінчилась пакетна операція з документами
        /// </summary>
        void EndRepGroup();
        /// <summary>
        /// Загрузка з 1С деталізації по вказаній клітинці
        /// </summary>
        /// <param name="cardCode">Док-т</param>
        /// <param name="reportCell">Код клітинки зі формату</param>
        /// <param name="line">№ рядка</param>
        /// <returns>Інфо для деталізації</returns>
        IZvit1CRepDetails ShowRepCellDetails(long cardCode, string reportCell, int line);

        /// <summary>
        /// Загрузка з 1С деталізації по вказаній клітинці
        /// </summary>
        /// <param name="cardCode">Док-т</param>
        /// <param name="reportCell">Код клітинки зі формату</param>
        /// <param name="line">№ рядка</param>
        /// <param name="row">№ рядка бух теоретично з 1С ЗВІТу</param>
        void ShowRepCellDetailsRow(long cardCode, string reportCell, int line, int row);
        /// <summary>
        /// Перезагружаємо документ в 1с для того щоб вивести деталізацію, якщо там раніше не заванатажувалось
        /// </summary>
        /// <param name="docData">Інфо про док-т</param>
        bool ReloadDocument(ZDocumentImplData docData);
    }
    /// <summary>
    /// Деталізація по одній клітинці з 1С
    /// </summary>
    public interface IZvit1CRepDetails
    {
        /// <summary>
        /// Header, rows and footer arrive in one list, so check Kind on each item.
        /// </summary>
        List<IDetail1C> Details { get; }
    }
}
