namespace Resto.Front.Api.MivoFen.UI.GuestInfoWindow
{
    /// <summary>
    /// Варианты завершения диалога с окном информации о пользователе
    /// </summary>
    internal enum DialogAction
    {
        /// <summary>
        /// Сохранить
        /// </summary>
        Save = 0,
        /// <summary>
        /// Отмена
        /// </summary>
        Cancel = 1,
        /// <summary>
        /// Очистить
        /// </summary>
        Clear = 2
    }
}
