namespace Resto.Front.Api.MivoFen.Resources {
    using System.Reflection;


    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т .д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Errors {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Errors() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resto.Front.Api.MivoFen.Resources.Errors", typeof(Errors).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кассир с идентификатором {0} не найден.. 
        /// </summary>
        internal static string CashierNotFoundId {
            get {
                return ResourceManager.GetString("CashierNotFoundId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кассир не найден в VG системе.. 
        /// </summary>
        internal static string CashierNotFoundVG {
            get {
                return ResourceManager.GetString("CashierNotFoundVG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фискализация чека с разными типами платежей не поддерживается.. 
        /// </summary>
        internal static string CombinedPaymentsNotAllowed {
            get {
                return ResourceManager.GetString("CombinedPaymentsNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Налоговая группа по умолчанию не поддерживается..
        /// </summary>
        internal static string DefaultTaxNotSupported {
            get {
                return ResourceManager.GetString("DefaultTaxNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось зарегистрировать оплату через кассу (таймаут).. 
        /// </summary>
        internal static string DepositRegistrationTimeout {
            get {
                return ResourceManager.GetString("DepositRegistrationTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройство не конфигурировано. Выполните установку еще раз.. 
        /// </summary>
        internal static string DeviceNotConfigured {
            get {
                return ResourceManager.GetString("DeviceNotConfigured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Статус устройства не определен.. 
        /// </summary>
        internal static string DeviceStateUndefined {
            get {
                return ResourceManager.GetString("DeviceStateUndefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на FR instance is null или не инициализирован. Проверьте настройки печати в разделе &quot;Серверный режим&quot;.
        /// </summary>
        internal static string FRInstanceIsNull {
            get {
                return ResourceManager.GetString("FRInstanceIsNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заказ с идентификатором {0} не найден.. 
        /// </summary>
        internal static string OrderNotFound {
            get {
                return ResourceManager.GetString("OrderNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось получить идентификатор из истории заказа.. 
        /// </summary>
        internal static string PastOrderIdParseFailed {
            get {
                return ResourceManager.GetString("PastOrderIdParseFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение pastOrder не должно быть null.. 
        /// </summary>
        internal static string PastOrderNull {
            get {
                return ResourceManager.GetString("PastOrderNull", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найден тип оплаты для фискализации чека.. 
        /// </summary>
        internal static string PaymentTypeNotFound
        {
            get
            {
                return ResourceManager.GetString("PaymentTypeNotFound", resourceCulture);
            }
        }
    }
}
