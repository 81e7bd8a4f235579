namespace Activities.Queues.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Activities.Queues.Properties.Resources", typeof(Resources).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавляет вложение в элемент..
        /// </summary>
        public static string AddAnAttachment_Description {
            get {
                return ResourceManager.GetString("AddAnAttachment_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} Добавление вложения.
        /// </summary>
        public static string AddAnAttachment_Representation {
            get {
                return ResourceManager.GetString("AddAnAttachment_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавление вложения.
        /// </summary>
        public static string AddAnAttachment_ScreenName {
            get {
                return ResourceManager.GetString("AddAnAttachment_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прикрепляет вложение к элементу.
        /// </summary>
        public static string AttachAnAttachment_Description {
            get {
                return ResourceManager.GetString("AttachAnAttachment_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} Прикрепление вложения.
        /// </summary>
        public static string AttachAnAttachment_Representation {
            get {
                return ResourceManager.GetString("AttachAnAttachment_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прикрепление вложения.
        /// </summary>
        public static string AttachAnAttachment_ScreenName {
            get {
                return ResourceManager.GetString("AttachAnAttachment_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удаляет детали из очереди автоматизации на основе id детали..
        /// </summary>
        public static string CancelQueueItem_Description {
            get {
                return ResourceManager.GetString("CancelQueueItem_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} Удаление элемента из очереди.
        /// </summary>
        public static string CancelQueueItem_Representation {
            get {
                return ResourceManager.GetString("CancelQueueItem_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удаление элемента.
        /// </summary>
        public static string CancelQueueItem_ScreenName {
            get {
                return ResourceManager.GetString("CancelQueueItem_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переводит элемент из статуса Черновик в статус Новый..
        /// </summary>
        public static string ChangeElementStatusFromDraftToNewActivity_Description {
            get {
                return ResourceManager.GetString("ChangeElementStatusFromDraftToNewActivity_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} Изменение статуса элемента с Черновик на Новый.
        /// </summary>
        public static string ChangeElementStatusFromDraftToNewActivity_Representation {
            get {
                return ResourceManager.GetString("ChangeElementStatusFromDraftToNewActivity_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменение статуса элемента с Черновик на Новый.
        /// </summary>
        public static string ChangeElementStatusFromDraftToNewActivity_ScreenName {
            get {
                return ResourceManager.GetString("ChangeElementStatusFromDraftToNewActivity_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Комментарий.
        /// </summary>
        public static string Comment_ScreenName {
            get {
                return ResourceManager.GetString("Comment_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перемещает элемент из очереди в архив и присваивает ему статус..
        /// </summary>
        public static string ConfirmElement_Description {
            get {
                return ResourceManager.GetString("ConfirmElement_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ключевая причина, почему выполнить деталь не удалось..
        /// </summary>
        public static string ConfirmElement_ErrorComment_Description {
            get {
                return ResourceManager.GetString("ConfirmElement_ErrorComment_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Комментарий ошибки.
        /// </summary>
        public static string ConfirmElement_ErrorComment_ScreenName {
            get {
                return ResourceManager.GetString("ConfirmElement_ErrorComment_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Полная причина, почему выполнить деталь не удалось..
        /// </summary>
        public static string ConfirmElement_ErrorDetails_Description {
            get {
                return ResourceManager.GetString("ConfirmElement_ErrorDetails_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подробности.
        /// </summary>
        public static string ConfirmElement_ErrorDetails_ScreenName {
            get {
                return ResourceManager.GetString("ConfirmElement_ErrorDetails_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Результаты обработки..
        /// </summary>
        public static string ConfirmElement_OutputData_Description {
            get {
                return ResourceManager.GetString("ConfirmElement_OutputData_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип ошибки, если результат – провал..
        /// </summary>
        public static string ConfirmElement_QueueItemErrorType_Description {
            get {
                return ResourceManager.GetString("ConfirmElement_QueueItemErrorType_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип ошибки.
        /// </summary>
        public static string ConfirmElement_QueueItemErrorType_ScreenName {
            get {
                return ResourceManager.GetString("ConfirmElement_QueueItemErrorType_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} Подтверждение детали.
        /// </summary>
        public static string ConfirmElement_Representation {
            get {
                return ResourceManager.GetString("ConfirmElement_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подтверждение детали.
        /// </summary>
        public static string ConfirmElement_ScreenName {
            get {
                return ResourceManager.GetString("ConfirmElement_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Результат работы над деталью..
        /// </summary>
        public static string ConfirmElement_Status_Description {
            get {
                return ResourceManager.GetString("ConfirmElement_Status_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Результат.
        /// </summary>
        public static string ConfirmElement_Status_ScreenName {
            get {
                return ResourceManager.GetString("ConfirmElement_Status_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дедлайн.
        /// </summary>
        public static string DeadlineDate_ScreenName {
            get {
                return ResourceManager.GetString("DeadlineDate_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получает вложение по id..
        /// </summary>
        public static string GetAnAttachment_Description {
            get {
                return ResourceManager.GetString("GetAnAttachment_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} Получение вложения.
        /// </summary>
        public static string GetAnAttachment_Representation {
            get {
                return ResourceManager.GetString("GetAnAttachment_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получение вложения.
        /// </summary>
        public static string GetAnAttachment_ScreenName {
            get {
                return ResourceManager.GetString("GetAnAttachment_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получает коллекцию вложений элемента..
        /// </summary>
        public static string GetAttachmentsCollection_Description {
            get {
                return ResourceManager.GetString("GetAttachmentsCollection_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Коллекция вложений.
        /// </summary>
        public static string GetAttachmentsCollection_ItemCollection_Description {
            get {
                return ResourceManager.GetString("GetAttachmentsCollection_ItemCollection_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Коллекция.
        /// </summary>
        public static string GetAttachmentsCollection_ItemCollection_ScreenName {
            get {
                return ResourceManager.GetString("GetAttachmentsCollection_ItemCollection_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} Получение коллекции вложений.
        /// </summary>
        public static string GetAttachmentsCollection_Representation {
            get {
                return ResourceManager.GetString("GetAttachmentsCollection_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получение коллекции вложений.
        /// </summary>
        public static string GetAttachmentsCollection_ScreenName {
            get {
                return ResourceManager.GetString("GetAttachmentsCollection_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Комментарий.
        /// </summary>
        public static string GetElement_Comment_Description {
            get {
                return ResourceManager.GetString("GetElement_Comment_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получение детали из QueueService..
        /// </summary>
        public static string GetElement_Description {
            get {
                return ResourceManager.GetString("GetElement_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Приоритет.
        /// </summary>
        public static string GetElement_Priority_Description {
            get {
                return ResourceManager.GetString("GetElement_Priority_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ключ поиска.
        /// </summary>
        public static string GetElement_Reference_Description {
            get {
                return ResourceManager.GetString("GetElement_Reference_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} получение детали.
        /// </summary>
        public static string GetElement_Representation {
            get {
                return ResourceManager.GetString("GetElement_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получение детали.
        /// </summary>
        public static string GetElement_ScreenName {
            get {
                return ResourceManager.GetString("GetElement_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Искать детали, идентификатор которых начинается со значения из поля Ключ поиска..
        /// </summary>
        public static string GetElement_UseReferenceStartsWith_Description {
            get {
                return ResourceManager.GetString("GetElement_UseReferenceStartsWith_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получение деталей по фильтру из QueueService..
        /// </summary>
        public static string GetElementsByFilter_Description {
            get {
                return ResourceManager.GetString("GetElementsByFilter_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дата окончания.
        /// </summary>
        public static string GetElementsByFilter_EndDate_Description {
            get {
                return ResourceManager.GetString("GetElementsByFilter_EndDate_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дата окончания.
        /// </summary>
        public static string GetElementsByFilter_EndDate_ScreenName {
            get {
                return ResourceManager.GetString("GetElementsByFilter_EndDate_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Комментарий ошибки.
        /// </summary>
        public static string GetElementsByFilter_ErrorComment_Description {
            get {
                return ResourceManager.GetString("GetElementsByFilter_ErrorComment_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Максимальное кол-во записей.
        /// </summary>
        public static string GetElementsByFilter_MaxItems_Description {
            get {
                return ResourceManager.GetString("GetElementsByFilter_MaxItems_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Максимальное кол-во записей.
        /// </summary>
        public static string GetElementsByFilter_MaxItems_ScreenName {
            get {
                return ResourceManager.GetString("GetElementsByFilter_MaxItems_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип ошибки детали.
        /// </summary>
        public static string GetElementsByFilter_QueueItemErrorType_Description {
            get {
                return ResourceManager.GetString("GetElementsByFilter_QueueItemErrorType_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} Получение деталей по фильтру.
        /// </summary>
        public static string GetElementsByFilter_Representation {
            get {
                return ResourceManager.GetString("GetElementsByFilter_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Коллекция деталей, подходящих под фильтр..
        /// </summary>
        public static string GetElementsByFilter_Result_Description {
            get {
                return ResourceManager.GetString("GetElementsByFilter_Result_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Результат.
        /// </summary>
        public static string GetElementsByFilter_Result_ScreenName {
            get {
                return ResourceManager.GetString("GetElementsByFilter_Result_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получение деталей по фильтру.
        /// </summary>
        public static string GetElementsByFilter_ScreenName {
            get {
                return ResourceManager.GetString("GetElementsByFilter_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пропустить записей.
        /// </summary>
        public static string GetElementsByFilter_SkipItems_Description {
            get {
                return ResourceManager.GetString("GetElementsByFilter_SkipItems_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пропустить записей.
        /// </summary>
        public static string GetElementsByFilter_SkipItems_ScreenName {
            get {
                return ResourceManager.GetString("GetElementsByFilter_SkipItems_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дата начала.
        /// </summary>
        public static string GetElementsByFilter_StartDate_Description {
            get {
                return ResourceManager.GetString("GetElementsByFilter_StartDate_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дата начала.
        /// </summary>
        public static string GetElementsByFilter_StartDate_ScreenName {
            get {
                return ResourceManager.GetString("GetElementsByFilter_StartDate_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Статус детали, которые нужно обработать..
        /// </summary>
        public static string GetElementsByFilter_Status_Description {
            get {
                return ResourceManager.GetString("GetElementsByFilter_Status_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Статус.
        /// </summary>
        public static string GetElementsByFilter_Status_ScreenName {
            get {
                return ResourceManager.GetString("GetElementsByFilter_Status_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные.
        /// </summary>
        public static string InputData_ScreenName {
            get {
                return ResourceManager.GetString("InputData_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные.
        /// </summary>
        public static string OutputData_ScreenName {
            get {
                return ResourceManager.GetString("OutputData_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отложить до.
        /// </summary>
        public static string PostponeDate_ScreenName {
            get {
                return ResourceManager.GetString("PostponeDate_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Откладывает обработку элемента до указанного времени..
        /// </summary>
        public static string PostponeElement_Description {
            get {
                return ResourceManager.GetString("PostponeElement_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение UTC.
        /// </summary>
        public static string PostponeElement_PostponeDate_Description {
            get {
                return ResourceManager.GetString("PostponeElement_PostponeDate_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Приоритет.
        /// </summary>
        public static string PostponeElement_Priority_Description {
            get {
                return ResourceManager.GetString("PostponeElement_Priority_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переносит деталь до указанного времени..
        /// </summary>
        public static string PostponeElement_Representation {
            get {
                return ResourceManager.GetString("PostponeElement_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перенос детали с статуса В работе статус Отложен.
        /// </summary>
        public static string PostponeElement_ScreenName {
            get {
                return ResourceManager.GetString("PostponeElement_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длина ключа идентификации превышает лимит, допусимым в Orchestrator - {0} символов. Текущая длина - {1}..
        /// </summary>
        public static string PrepearString_InvalidData_Info {
            get {
                return ResourceManager.GetString("PrepearString_InvalidData_Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Приоритет.
        /// </summary>
        public static string Priority_ScreenName {
            get {
                return ResourceManager.GetString("Priority_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Содержит подробное описание элемента. Может быть полезно для отладки..
        /// </summary>
        public static string PushElement_Comment_Description {
            get {
                return ResourceManager.GetString("PushElement_Comment_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные.
        /// </summary>
        public static string PushElement_Data_Description {
            get {
                return ResourceManager.GetString("PushElement_Data_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные.
        /// </summary>
        public static string PushElement_Data_ScreenName {
            get {
                return ResourceManager.GetString("PushElement_Data_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конец времени для обработки элемента в формате UTC..
        /// </summary>
        public static string PushElement_DeadlineDate_Description {
            get {
                return ResourceManager.GetString("PushElement_DeadlineDate_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Помещает деталь в указанную очередь..
        /// </summary>
        public static string PushElement_Description {
            get {
                return ResourceManager.GetString("PushElement_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объект полей формы, которые были заполнены пользователем, который  ранее загружал задачу..
        /// </summary>
        public static string PushElement_FormField_Description {
            get {
                return ResourceManager.GetString("PushElement_FormField_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Form field.
        /// </summary>
        public static string PushElement_FormField_ScreenName {
            get {
                return ResourceManager.GetString("PushElement_FormField_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Входные данные.
        /// </summary>
        public static string PushElement_InputData_Description {
            get {
                return ResourceManager.GetString("PushElement_InputData_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Идентификатор детали должен быть уникальным, если этот флаг установлен..
        /// </summary>
        public static string PushElement_IsReferenceUnique_Description {
            get {
                return ResourceManager.GetString("PushElement_IsReferenceUnique_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Требует уникальности ключа.
        /// </summary>
        public static string PushElement_IsReferenceUnique_ScreenName {
            get {
                return ResourceManager.GetString("PushElement_IsReferenceUnique_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Связать.
        /// </summary>
        public static string PushElement_Option0 {
            get {
                return ResourceManager.GetString("PushElement_Option0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перезаписать.
        /// </summary>
        public static string PushElement_Option1 {
            get {
                return ResourceManager.GetString("PushElement_Option1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время отложенной обработки в формате UTC..
        /// </summary>
        public static string PushElement_PostponeDate_Description {
            get {
                return ResourceManager.GetString("PushElement_PostponeDate_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Приоритет. Деталь с более высоким приоритетом будет получена роботом первее..
        /// </summary>
        public static string PushElement_Priority_Description {
            get {
                return ResourceManager.GetString("PushElement_Priority_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ключ поиска. Как правило,  является основным значением, применяемым для поиска. Формат в виде GUID, полезен для предотвращения дублирования элементов..
        /// </summary>
        public static string PushElement_Reference_Description {
            get {
                return ResourceManager.GetString("PushElement_Reference_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} Добавление детали в очередь.
        /// </summary>
        public static string PushElement_Representation {
            get {
                return ResourceManager.GetString("PushElement_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавление детали в очередь.
        /// </summary>
        public static string PushElement_ScreenName {
            get {
                return ResourceManager.GetString("PushElement_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Плановое время, оставшееся до обработки детали с целью определения наличия нарушения норм SLA..
        /// </summary>
        public static string PushElement_SlaTotal_Description {
            get {
                return ResourceManager.GetString("PushElement_SlaTotal_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Коллекция деталей, которые необходимо обработать в рамках этой задачи..
        /// </summary>
        public static string PushElement_Table_Description {
            get {
                return ResourceManager.GetString("PushElement_Table_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные.
        /// </summary>
        public static string QueueActivity_ItemData_Description {
            get {
                return ResourceManager.GetString("QueueActivity_ItemData_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные.
        /// </summary>
        public static string QueueActivity_ItemData_ScreenName {
            get {
                return ResourceManager.GetString("QueueActivity_ItemData_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя очереди.
        /// </summary>
        public static string QueueActivity_QueueName_Description {
            get {
                return ResourceManager.GetString("QueueActivity_QueueName_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя очереди.
        /// </summary>
        public static string QueueActivity_QueueName_ScreenName {
            get {
                return ResourceManager.GetString("QueueActivity_QueueName_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ID вложения..
        /// </summary>
        public static string QueueAttachmentActivity_AttachmentId_Description {
            get {
                return ResourceManager.GetString("QueueAttachmentActivity_AttachmentId_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ID.
        /// </summary>
        public static string QueueAttachmentActivity_AttachmentId_ScreenName {
            get {
                return ResourceManager.GetString("QueueAttachmentActivity_AttachmentId_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Содержимое.
        /// </summary>
        public static string QueueAttachmentActivity_FileBytes_Description {
            get {
                return ResourceManager.GetString("QueueAttachmentActivity_FileBytes_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Содержимое.
        /// </summary>
        public static string QueueAttachmentActivity_FileBytes_ScreenName {
            get {
                return ResourceManager.GetString("QueueAttachmentActivity_FileBytes_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Путь к файлу.
        /// </summary>
        public static string QueueAttachmentActivity_FilePath_Description {
            get {
                return ResourceManager.GetString("QueueAttachmentActivity_FilePath_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Путь к файлу.
        /// </summary>
        public static string QueueAttachmentActivity_FilePath_ScreenName {
            get {
                return ResourceManager.GetString("QueueAttachmentActivity_FilePath_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ID вложения в облаке Orchestrator..
        /// </summary>
        public static string QueueAttachmentActivity_NewAttachmentId_Description {
            get {
                return ResourceManager.GetString("QueueAttachmentActivity_NewAttachmentId_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ID вложения в облаке.
        /// </summary>
        public static string QueueAttachmentActivity_NewAttachmentId_ScreenName {
            get {
                return ResourceManager.GetString("QueueAttachmentActivity_NewAttachmentId_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ID.
        /// </summary>
        public static string QueueItem_ID_Description {
            get {
                return ResourceManager.GetString("QueueItem_ID_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ID.
        /// </summary>
        public static string QueueItem_ID_ScreenName {
            get {
                return ResourceManager.GetString("QueueItem_ID_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вывод коллекции, состоящий из всех QueueItem, в соответствии с указанными фильтрами..
        /// </summary>
        public static string QueueItem_Value_Description {
            get {
                return ResourceManager.GetString("QueueItem_Value_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Коллекция.
        /// </summary>
        public static string QueueItem_Value_ScreenName {
            get {
                return ResourceManager.GetString("QueueItem_Value_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объект полей формы, которые были заполнены пользователем, который  ранее загружал задачу..
        /// </summary>
        public static string QueueItemData_Description {
            get {
                return ResourceManager.GetString("QueueItemData_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Form field.
        /// </summary>
        public static string QueueItemData_ScreenName {
            get {
                return ResourceManager.GetString("QueueItemData_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Очереди.
        /// </summary>
        public static string Queues_Path {
            get {
                return ResourceManager.GetString("Queues_Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ключ поиска.
        /// </summary>
        public static string Reference_ScreenName {
            get {
                return ResourceManager.GetString("Reference_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удаляет вложение из элемента..
        /// </summary>
        public static string RemoveAnAttachment_Description {
            get {
                return ResourceManager.GetString("RemoveAnAttachment_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} Удаление вложения.
        /// </summary>
        public static string RemoveAnAttachment_Representation {
            get {
                return ResourceManager.GetString("RemoveAnAttachment_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удаление вложения.
        /// </summary>
        public static string RemoveAnAttachment_ScreenName {
            get {
                return ResourceManager.GetString("RemoveAnAttachment_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Комментарий.
        /// </summary>
        public static string SetComment_Comment_Description {
            get {
                return ResourceManager.GetString("SetComment_Comment_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перезаписывает комментарий детали..
        /// </summary>
        public static string SetComment_Description {
            get {
                return ResourceManager.GetString("SetComment_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} Перезапись комментария.
        /// </summary>
        public static string SetComment_Representation {
            get {
                return ResourceManager.GetString("SetComment_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перезапись комментария детали.
        /// </summary>
        public static string SetComment_ScreenName {
            get {
                return ResourceManager.GetString("SetComment_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на SLA total.
        /// </summary>
        public static string SlaTotal_ScreenName {
            get {
                return ResourceManager.GetString("SlaTotal_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Коллекция.
        /// </summary>
        public static string Table_ScreenName {
            get {
                return ResourceManager.GetString("Table_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Искать детали, идентификатор которых начинается со значения из поля Ключ поиска.
        /// </summary>
        public static string UseReferenceStartsWith_ScreenName {
            get {
                return ResourceManager.GetString("UseReferenceStartsWith_ScreenName", resourceCulture);
            }
        }
    }
}
