/*
 * Implements the IMasterApi contract declared in ObsaNex.MasterConnection.MasterConnectors as a
 * Refit client whose every method follows one path: pack the call's arguments into an object
 * array, ask the shared IRequestBuilder for the request delegate matching the method name and a
 * parameter-type array, run that delegate against the stored HttpClient, then cast its object
 * result to the task type the interface declares and await it. The HttpClient and request builder
 * are supplied once through the constructor and shared by all calls. The static type arrays, one
 * per method, pick the right overload, so each array must match its method's parameter list in
 * count, order and type. Each contract method appears twice, as a public method and as an explicit
 * interface implementation, and calls made through an IMasterApi reference reach the explicit one.
 */
namespace Refit.Implementation
{
    using global::VALVINOR.Master.Data;
    using global::VALVINOR.Master.Queues;
    using global::VALVINOR.Master.Tasks;
    using global::VALVINOR.Master.TaskQueues;
    using global::Activities.Queues.Enums;
    using global::Microsoft.AspNetCore.Http;
    using global::Microsoft.AspNetCore.Mvc;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Net.Http;
    using global::System.Reflection;
    using global::System.Runtime.CompilerServices;
    using global::System.Threading;
    using global::System.Threading.Tasks;
    using global::Refit;

    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    [DebuggerNonUserCode]
    [global::ObsaNex.MasterConnectionRefitInternalGenerated.Preserve]
    [Obfuscation(Exclude = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class Generated
    {
        /// <summary>
        /// The runtime calls this method once when the module loads, before any type in it is used;
        /// its body is empty. Its effect comes from the attributes: DynamicDependency with All
        /// tells the trimmer to keep every member of Generated, so the nested client class and its
        /// members survive trimming even though nothing references them by name.
        /// </summary>
        [ModuleInitializer]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.All, typeof(global::Refit.Implementation.Generated))]
        public static void Initialize()
        {
        }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        [DebuggerNonUserCode]
        [global::ObsaNex.MasterConnectionRefitInternalGenerated.Preserve]
        [Obfuscation(Exclude = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class ObsaNexMasterConnectionMasterConnectorsIMasterApi : global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi
        {
            /// <inheritdoc />
            public HttpClient Client { get; }
            /// <summary>
            /// Refit request builder for the IMasterApi contract; every method asks it for the
            /// delegate that actually builds and sends the HTTP request. It is set once in the
            /// constructor and never replaced, so all calls on one instance share the same builder.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// Takes both collaborators as given and checks neither, so a null builder fails only
            /// at the first method call with a NullReferenceException when
            /// BuildRestResultFuncForMethod is invoked. A null client reaches the request delegate
            /// unchanged, and how it behaves then is up to Refit.
            /// </summary>
            public ObsaNexMasterConnectionMasterConnectorsIMasterApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                // The client is stored but never disposed here, so its lifetime stays with whoever
                // created it; disposing it elsewhere breaks every later call on this instance.
                this.Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <summary>
            /// Parameter-type signature for the public RequestTokenAsync(object). The builder
            /// matches on the method name plus this array, so if the interface parameter changes
            /// type, this entry must change with it or the lookup finds no method.
            /// </summary>
            static readonly Type[] ______typeParameters = new Type[] { typeof(object) };

            /// <inheritdoc />
            public async Task<string> RequestTokenAsync(object credentials)
            {
                // Argument values go in the same order as the type array above; the builder reads
                // them by position, so index 0 must stay the credentials value.
                var ______arguments = new object[] { credentials };
                // The builder returns a delegate taking the HttpClient and the argument array.
                // This class keeps no copy of it, so the lookup happens again on each call; any
                // reuse across calls depends on the builder.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RequestTokenAsync", ______typeParameters );
                try
                {
                    // The delegate returns object, and the cast to Task<string> must match the
                    // interface return type exactly, otherwise an InvalidCastException is thrown
                    // before any await. ConfigureAwait(false) lets the continuation run without
                    // returning to a captured synchronization context, which avoids deadlocks when
                    // a caller blocks on the task.
                    return await ((Task<string>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    // A bare throw rethrows the same exception object with its original stack
                    // trace, so callers see HTTP and deserialization failures exactly as Refit
                    // raised them; the catch changes nothing about which exceptions escape.
                    throw;
                }
            }

            /// <inheritdoc />
            public async Task<string> GetMasterVersionAsync()
            {
                // GetMasterVersionAsync takes no parameters, so the argument array is empty; its
                // length must stay equal to the length of the type array on the next line, both
                // zero here.
                var ______arguments = new object[] {  };
                // Array.Empty<Type>() stands in for a zero-length signature, so the builder looks
                // up the parameterless overload; it returns a shared empty array instead of
                // allocating one per call.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetMasterVersionAsync", Array.Empty<Type>() );
                try
                {
                    // The request result is read as Task<string>, so whatever the response body
                    // is, the caller receives it as a string once the task completes.
                    return await ((Task<string>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for GetProjectListAsync(string). It is static readonly, so the array is
            /// created once per class, not per call; its single entry must match the one groupName
            /// argument.
            /// </summary>
            static readonly Type[] ______typeParameters0 = new Type[] { typeof(string) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> GetProjectListAsync(string groupName)
            {
                // A null groupName is stored as a null element; how Refit treats a null argument
                // is decided by the request builder.
                var ______arguments = new object[] { groupName };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetProjectListAsync", ______typeParameters0 );
                try
                {
                    // Unlike the string-returning methods, this one asks for
                    // Task<HttpResponseMessage>, so the caller gets the raw response and is
                    // responsible for checking its status and disposing it.
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for GetProjectAsync(int); the int entry separates this lookup from any
            /// same-named overload taking another type.
            /// </summary>
            static readonly Type[] ______typeParameters1 = new Type[] { typeof(int) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> GetProjectAsync(int projectId)
            {
                // projectId is an int, so placing it in the object array boxes it; for example 42
                // becomes a boxed Int32 at index 0.
                var ______arguments = new object[] { projectId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetProjectAsync", ______typeParameters1 );
                try
                {
                    // The caller receives the raw HttpResponseMessage for the requested project;
                    // reading and disposing it is left to the caller.
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for ProjectExistsAsync(int). It has the same contents as the
            /// GetProjectAsync array but is a separate object, so editing one leaves the other
            /// unchanged.
            /// </summary>
            static readonly Type[] ______typeParameters2 = new Type[] { typeof(int) };

            /// <inheritdoc />
            public async Task<JsonResult> ProjectExistsAsync(int projectId)
            {
                var ______arguments = new object[] { projectId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ProjectExistsAsync", ______typeParameters2 );
                try
                {
                    // The delegate's task is cast to Task<JsonResult>, the MVC result type
                    // declared by the interface; if the builder produced a different task type,
                    // the cast throws InvalidCastException.
                    return await ((Task<JsonResult>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Five-entry signature for UploadProjectVersionAsync: int, three strings, then bool?.
            /// Nullable types are distinct from their underlying types here, so typeof(bool?) must
            /// not be shortened to typeof(bool) or the lookup will miss.
            /// </summary>
            static readonly Type[] ______typeParameters3 = new Type[] { typeof(int), typeof(string), typeof(string), typeof(string), typeof(bool?) };

            /// <inheritdoc />
            public async Task<IActionResult> UploadProjectVersionAsync(int projectId, string entryPoint, string version, string description, bool? isActual)
            {
                // Order matters: projectId at 0, entryPoint 1, version 2, description 3, isActual
                // 4. isActual is bool?, and boxing a null bool? yields a null reference, so an
                // omitted flag reaches the builder as null rather than false.
                var ______arguments = new object[] { projectId, entryPoint, version, description, isActual };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UploadProjectVersionAsync", ______typeParameters3 );
                try
                {
                    // The result is awaited as Task<IActionResult>; any cast mismatch surfaces as
                    // InvalidCastException before the request task is awaited.
                    return await ((Task<IActionResult>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for DownloadProjectAsync: both parameters are strings, including
            /// projectId, unlike GetProjectAsync, which takes an int.
            /// </summary>
            static readonly Type[] ______typeParameters4 = new Type[] { typeof(string), typeof(string) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> DownloadProjectAsync(string projectId, string version)
            {
                // projectId and version sit at indexes 0 and 1; swapping them would still match
                // the two-string signature, so a mistake here would not be caught by the lookup
                // and would send the values in the wrong slots.
                var ______arguments = new object[] { projectId, version };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DownloadProjectAsync", ______typeParameters4 );
                try
                {
                    // The caller receives the raw download response, whose content stays unread
                    // until the caller reads it.
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Four-string signature for UploadProject; the name has no Async suffix, and the
            /// string passed to the builder must use the same spelling.
            /// </summary>
            static readonly Type[] ______typeParameters5 = new Type[] { typeof(string), typeof(string), typeof(string), typeof(string) };

            /// <inheritdoc />
            public async Task<IActionResult> UploadProject(string entryPoint, string name, string description, string version)
            {
                // All four arguments are strings, so the positions entryPoint 0, name 1,
                // description 2, version 3 are the only thing tying values to the interface
                // parameters; the types give no protection against reordering.
                var ______arguments = new object[] { entryPoint, name, description, version };
                // The name "UploadProject" must match the interface member name exactly; renaming
                // the interface method without updating this string makes the lookup fail at call
                // time, not at build time.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UploadProject", ______typeParameters5 );
                try
                {
                    return await ((Task<IActionResult>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for GetValueByIdAsync: int then int?. The nullable agentId entry lets this
            /// overload be told apart from one taking a plain int.
            /// </summary>
            static readonly Type[] ______typeParameters6 = new Type[] { typeof(int), typeof(int?) };

            /// <inheritdoc />
            public async Task<string> GetValueByIdAsync(int dataId, int? agentId)
            {
                // dataId boxes to an Int32; agentId boxes to a null reference when it has no
                // value. For example, dataId 7 and agentId null produce the array {7, null}.
                var ______arguments = new object[] { dataId, agentId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetValueByIdAsync", ______typeParameters6 );
                try
                {
                    // The value is returned as a string, so any conversion to another type is left
                    // to the caller.
                    return await ((Task<string>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for GetValueByKeyAsync: the lookup key is a string, not an id, followed by
            /// the same optional int? agentId as the id-based variant.
            /// </summary>
            static readonly Type[] ______typeParameters7 = new Type[] { typeof(string), typeof(int?) };

            /// <inheritdoc />
            public async Task<string> GetValueByKeyAsync(string key, int? agentId)
            {
                // key at index 0 and agentId at index 1; a null key is passed as a null element.
                var ______arguments = new object[] { key, agentId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetValueByKeyAsync", ______typeParameters7 );
                try
                {
                    return await ((Task<string>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for GetCredentialByIdAsync, the same int, int? shape as GetValueByIdAsync;
            /// the method name is what separates the two lookups.
            /// </summary>
            static readonly Type[] ______typeParameters8 = new Type[] { typeof(int), typeof(int?) };

            /// <inheritdoc />
            public async Task<string> GetCredentialByIdAsync(int dataId, int? agentId)
            {
                // Same packing as the value lookup: dataId boxed at 0, agentId at 1 (null when it
                // has no value).
                var ______arguments = new object[] { dataId, agentId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCredentialByIdAsync", ______typeParameters8 );
                try
                {
                    // The credential arrives as a string from the response; this method does not
                    // parse it further.
                    return await ((Task<string>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for GetCredentialByKeyAsync, string then int?, mirroring
            /// GetValueByKeyAsync.
            /// </summary>
            static readonly Type[] ______typeParameters9 = new Type[] { typeof(string), typeof(int?) };

            /// <inheritdoc />
            public async Task<string> GetCredentialByKeyAsync(string key, int? agentId)
            {
                // key at 0 and agentId at 1, in the order the type array lists them.
                var ______arguments = new object[] { key, agentId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCredentialByKeyAsync", ______typeParameters9 );
                try
                {
                    return await ((Task<string>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for SetValueByIdAsync: int dataId, string value.
            /// </summary>
            static readonly Type[] ______typeParameters10 = new Type[] { typeof(int), typeof(string) };

            /// <inheritdoc />
            public async Task SetValueByIdAsync(int dataId, string value)
            {
                // dataId boxes at index 0 and value is at index 1; a null value is forwarded as
                // null.
                var ______arguments = new object[] { dataId, value };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetValueByIdAsync", ______typeParameters10 );
                try
                {
                    // The return type is the non-generic Task, so the delegate's result is cast to
                    // Task and only awaited for completion; no body is handed back, and failures
                    // reach the caller only as exceptions from the await.
                    await ((Task)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for UpdateDataByIdAsync. DataType? is the nullable form of the DataType
            /// enum, and it must stay nullable here to match the interface parameter.
            /// </summary>
            static readonly Type[] ______typeParameters11 = new Type[] { typeof(int), typeof(string), typeof(string), typeof(DataType?) };

            /// <inheritdoc />
            public async Task UpdateDataByIdAsync(int dataId, string value, string description, DataType? type)
            {
                // type is a DataType?, so a missing type boxes to null and a present one boxes to
                // the enum value; description and value at 2 and 1 may also be null.
                var ______arguments = new object[] { dataId, value, description, type };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateDataByIdAsync", ______typeParameters11 );
                try
                {
                    // Completes with no result; only an exception from the request tells the
                    // caller that the update failed.
                    await ((Task)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for SetValueByKeyAsync: two strings, key then value.
            /// </summary>
            static readonly Type[] ______typeParameters12 = new Type[] { typeof(string), typeof(string) };

            /// <inheritdoc />
            public async Task SetValueByKeyAsync(string key, string value)
            {
                // Both entries are strings, so key must stay at 0 and value at 1; reordering would
                // still match the signature and would silently swap them.
                var ______arguments = new object[] { key, value };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetValueByKeyAsync", ______typeParameters12 );
                try
                {
                    await ((Task)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for UpdateOrCreateDataByKeyAsync: three strings and a nullable DataType,
            /// the key-based version of UpdateDataByIdAsync.
            /// </summary>
            static readonly Type[] ______typeParameters13 = new Type[] { typeof(string), typeof(string), typeof(string), typeof(DataType?) };

            /// <inheritdoc />
            public async Task UpdateOrCreateDataByKeyAsync(string key, string value, string description, DataType? type)
            {
                // key, value, description, type in that order; a null type is passed as a null
                // element.
                var ______arguments = new object[] { key, value, description, type };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateOrCreateDataByKeyAsync", ______typeParameters13 );
                try
                {
                    await ((Task)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for GetDataListAsync(string groupName), the same single-string shape as
            /// GetProjectListAsync; the method name selects the endpoint.
            /// </summary>
            static readonly Type[] ______typeParameters14 = new Type[] { typeof(string) };

            /// <inheritdoc />
            public async Task<IEnumerable<object>> GetDataListAsync(string groupName)
            {
                var ______arguments = new object[] { groupName };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetDataListAsync", ______typeParameters14 );
                try
                {
                    // The task is cast to Task<IEnumerable<object>>, so the items come back
                    // untyped and callers must cast or inspect each element themselves.
                    return await ((Task<IEnumerable<object>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for GetElementFromQueueAsync: queueName, reference, int? priority,
            /// comment.
            /// </summary>
            static readonly Type[] ______typeParameters15 = new Type[] { typeof(string), typeof(string), typeof(int?), typeof(string) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> GetElementFromQueueAsync(string queueName, string reference, int? priority, string comment)
            {
                // priority is the only value type; a null priority becomes a null element at index
                // 2, and a value such as 5 becomes a boxed Int32.
                var ______arguments = new object[] { queueName, reference, priority, comment };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetElementFromQueueAsync", ______typeParameters15 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for GetElementFromQueueExtAsync: the same four entries as
            /// GetElementFromQueueAsync plus a trailing bool? for useReferenceStartsWith, which is
            /// why the two names cannot share one signature.
            /// </summary>
            static readonly Type[] ______typeParameters16 = new Type[] { typeof(string), typeof(string), typeof(int?), typeof(string), typeof(bool?) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> GetElementFromQueueExtAsync(string queueName, string reference, int? priority, string comment, bool? useReferenceStartsWith)
            {
                // useReferenceStartsWith is added last at index 4; a null flag is passed as null,
                // not false.
                var ______arguments = new object[] { queueName, reference, priority, comment, useReferenceStartsWith };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetElementFromQueueExtAsync", ______typeParameters16 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Nine-entry signature for PushElementToQueueAsync. The dates are strings, not
            /// DateTime, so any date formatting happens before the call.
            /// </summary>
            static readonly Type[] ______typeParameters17 = new Type[] { typeof(string), typeof(string), typeof(int?), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool?), typeof(int?) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> PushElementToQueueAsync(string queueName, string data, int? priority, string postponeDate, string deadlineDate, string comment, string reference, bool? isReferenceUnique, int? slaTotal)
            {
                // Positions: queueName 0, data 1, priority 2, postponeDate 3, deadlineDate 4,
                // comment 5, reference 6, isReferenceUnique 7, slaTotal 8. The nullable values at
                // 2, 7 and 8 become null elements when they have no value.
                var ______arguments = new object[] { queueName, data, priority, postponeDate, deadlineDate, comment, reference, isReferenceUnique, slaTotal };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PushElementToQueueAsync", ______typeParameters17 );
                try
                {
                    // The caller receives the raw response to the push and reads any returned
                    // identifier from it.
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Ten-entry signature for PushElementToQueueFromBodyDataAsync. data is typed object
            /// here, unlike the string data of PushElementToQueueAsync, and an extra bool?
            /// createNewQueue sits before slaTotal.
            /// </summary>
            static readonly Type[] ______typeParameters18 = new Type[] { typeof(string), typeof(object), typeof(int?), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool?), typeof(bool?), typeof(int?) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> PushElementToQueueFromBodyDataAsync(string queueName, object data, int? priority, string postponeDate, string deadlineDate, string comment, string reference, bool? isReferenceUnique, bool? createNewQueue, int? slaTotal)
            {
                // Positions match the signature: data at 1 as an arbitrary object, createNewQueue
                // at 8 and slaTotal at 9; inserting a value anywhere shifts every later index and
                // must be done in both arrays.
                var ______arguments = new object[] { queueName, data, priority, postponeDate, deadlineDate, comment, reference, isReferenceUnique, createNewQueue, slaTotal };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PushElementToQueueFromBodyDataAsync", ______typeParameters18 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for PushElementToQueueExtAsync, which takes a single
            /// QueueItemPushApiInputData object instead of loose parameters.
            /// </summary>
            static readonly Type[] ______typeParameters19 = new Type[] { typeof(QueueItemPushApiInputData) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> PushElementToQueueExtAsync(QueueItemPushApiInputData inputData)
            {
                // The whole input object is one argument at index 0; a null inputData is forwarded
                // as a null element.
                var ______arguments = new object[] { inputData };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PushElementToQueueExtAsync", ______typeParameters19 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for PushDraftToQueueAsync, a single PushDraftElementToQueueRequest
            /// argument.
            /// </summary>
            static readonly Type[] ______typeParameters20 = new Type[] { typeof(PushDraftElementToQueueRequest) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> PushDraftToQueueAsync(PushDraftElementToQueueRequest inputData)
            {
                // inputData is placed as the only element; the request object itself is not
                // changed here.
                var ______arguments = new object[] { inputData };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PushDraftToQueueAsync", ______typeParameters20 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for ConfirmQueueItemProcessFinishAsync. isSuccess is a plain bool, unlike
            /// most flags in this class, so it is always sent with a value.
            /// </summary>
            static readonly Type[] ______typeParameters21 = new Type[] { typeof(string), typeof(bool), typeof(string), typeof(int?) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> ConfirmQueueItemProcessFinishAsync(string id, bool isSuccess, string errorComment, int? errorType)
            {
                // id is a string here, while GetQueueItemStatusAsync takes an int id; isSuccess
                // boxes to a Boolean at 1, and errorType is an int? at 3 that becomes null when
                // absent.
                var ______arguments = new object[] { id, isSuccess, errorComment, errorType };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ConfirmQueueItemProcessFinishAsync", ______typeParameters21 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for ConfirmQueueItemProcessFinishExtAsync, which wraps the confirmation
            /// fields in one QueueItemConfirmApiInputData object.
            /// </summary>
            static readonly Type[] ______typeParameters22 = new Type[] { typeof(QueueItemConfirmApiInputData) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> ConfirmQueueItemProcessFinishExtAsync(QueueItemConfirmApiInputData inputData)
            {
                // The single input object goes at index 0, matching the one-entry signature.
                var ______arguments = new object[] { inputData };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ConfirmQueueItemProcessFinishExtAsync", ______typeParameters22 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for CancelQueueItemAsync: string id, string comment.
            /// </summary>
            static readonly Type[] ______typeParameters23 = new Type[] { typeof(string), typeof(string) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> CancelQueueItemAsync(string id, string comment)
            {
                // id at 0 and comment at 1; both are strings, so only their order ties them to the
                // right parameters.
                var ______arguments = new object[] { id, comment };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CancelQueueItemAsync", ______typeParameters23 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for GetQueueItemStatusAsync, which takes an int id.
            /// </summary>
            static readonly Type[] ______typeParameters24 = new Type[] { typeof(int) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> GetQueueItemStatusAsync(int id)
            {
                // The int id boxes to Int32 at index 0.
                var ______arguments = new object[] { id };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetQueueItemStatusAsync", ______typeParameters24 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Twelve-entry signature for GetQueueItemsByFiltersAsync. Entry 8 is
            /// QueueItemErrorType?, a nullable enum, and it and every other nullable entry must
            /// stay nullable for the lookup to match.
            /// </summary>
            static readonly Type[] ______typeParameters25 = new Type[] { typeof(string), typeof(int?), typeof(string), typeof(string), typeof(string), typeof(int?), typeof(string), typeof(string), typeof(QueueItemErrorType?), typeof(string), typeof(bool?), typeof(int?) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> GetQueueItemsByFiltersAsync(string queueName, int? maxItems, string statuses, string creationStartDate, string creationEndDate, int? priority, string reference, string comment, QueueItemErrorType? errorType, string errorComment, bool? useReferenceStartsWith, int? skipItems)
            {
                // Positions: queueName 0, maxItems 1, statuses 2, creationStartDate 3,
                // creationEndDate 4, priority 5, reference 6, comment 7, errorType 8, errorComment
                // 9, useReferenceStartsWith 10, skipItems 11. For example, maxItems 50 and
                // skipItems 100 give boxed Int32 values at 1 and 11, with every unset filter null.
                var ______arguments = new object[] { queueName, maxItems, statuses, creationStartDate, creationEndDate, priority, reference, comment, errorType, errorComment, useReferenceStartsWith, skipItems };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetQueueItemsByFiltersAsync", ______typeParameters25 );
                try
                {
                    // The filtered items come back inside the raw response; paging through
                    // maxItems and skipItems is done by the caller's repeated calls.
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for RetryTimedOutItemAsync: int id with two DateTime? values. These dates
            /// are real DateTime values, unlike the string dates of the push methods.
            /// </summary>
            static readonly Type[] ______typeParameters26 = new Type[] { typeof(int), typeof(DateTime?), typeof(DateTime?) };

            /// <inheritdoc />
            public async Task RetryTimedOutItemAsync(int id, DateTime? postponeDate, DateTime? deadlineDate)
            {
                // postponeDate and deadlineDate box to DateTime when set and to null when not.
                var ______arguments = new object[] { id, postponeDate, deadlineDate };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RetryTimedOutItemAsync", ______typeParameters26 );
                try
                {
                    // Awaited as a plain Task; the caller gets completion or an exception, but no
                    // response object.
                    await ((Task)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for SetCommentForElementAsync: string itemId, string comment.
            /// </summary>
            static readonly Type[] ______typeParameters27 = new Type[] { typeof(string), typeof(string) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> SetCommentForElementAsync(string itemId, string comment)
            {
                // itemId at 0 and comment at 1; the item id is a string here, as in
                // CancelQueueItemAsync.
                var ______arguments = new object[] { itemId, comment };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetCommentForElementAsync", ______typeParameters27 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for PostponeElementAsync: string itemId, string postponeDate, int?
            /// priority.
            /// </summary>
            static readonly Type[] ______typeParameters28 = new Type[] { typeof(string), typeof(string), typeof(int?) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> PostponeElementAsync(string itemId, string postponeDate, int? priority)
            {
                // The postpone date travels as a string at 1; priority is null at 2 when it is not
                // given.
                var ______arguments = new object[] { itemId, postponeDate, priority };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PostponeElementAsync", ______typeParameters28 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for RecognizeAsync: string templateName and an IFormFile, the ASP.NET Core
            /// uploaded-file abstraction.
            /// </summary>
            static readonly Type[] ______typeParameters29 = new Type[] { typeof(string), typeof(IFormFile) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> RecognizeAsync(string templateName, IFormFile @file)
            {
                // The file object is placed at index 1 as is; the @ prefix only lets the parameter
                // be named file and has no effect at run time.
                var ______arguments = new object[] { templateName, @file };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RecognizeAsync", ______typeParameters29 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for FilesAsync, the same string plus IFormFile shape as RecognizeAsync;
            /// only the method name separates the two lookups.
            /// </summary>
            static readonly Type[] ______typeParameters30 = new Type[] { typeof(string), typeof(IFormFile) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> FilesAsync(string processName, IFormFile @file)
            {
                // processName at 0 and the file at 1.
                var ______arguments = new object[] { processName, @file };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("FilesAsync", ______typeParameters30 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for GetResultItemByIdAsync: Guid id and CancellationToken. Refit
            /// recognizes a CancellationToken parameter and uses it to cancel the request rather
            /// than sending it as data.
            /// </summary>
            static readonly Type[] ______typeParameters31 = new Type[] { typeof(System.Guid), typeof(CancellationToken) };

            /// <inheritdoc />
            public async Task<HttpResponseMessage> GetResultItemByIdAsync(System.Guid id, CancellationToken cancellationToken)
            {
                // Both value types box: the Guid at 0 and the token at 1. Passing
                // CancellationToken.None means the request cannot be cancelled through this
                // argument.
                var ______arguments = new object[] { id, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetResultItemByIdAsync", ______typeParameters31 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the StartTask(int) overload. This array and the StartTask(string) one
            /// below are the only thing telling the builder which of the two same-named methods to
            /// use.
            /// </summary>
            static readonly Type[] ______typeParameters32 = new Type[] { typeof(int) };

            /// <inheritdoc />
            public async Task<StartTaskResponse> StartTask(int taskId)
            {
                // taskId boxes to Int32; with an int of 12 the builder receives {12} and resolves
                // the int overload through the signature.
                var ______arguments = new object[] { taskId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("StartTask", ______typeParameters32 );
                try
                {
                    // Cast to Task<StartTaskResponse>, so the response body is read as that type,
                    // not as a raw HttpResponseMessage.
                    return await ((Task<StartTaskResponse>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the StartTask(string) overload; with the name "StartTask" and this {
            /// string } array, the lookup cannot pick the int overload.
            /// </summary>
            static readonly Type[] ______typeParameters33 = new Type[] { typeof(string) };

            /// <inheritdoc />
            public async Task<StartTaskResponse> StartTask(string taskName)
            {
                // taskName goes at index 0; a null name is passed as a null element and still
                // selects this overload, because the choice comes from the type array, not from
                // the argument.
                var ______arguments = new object[] { taskName };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("StartTask", ______typeParameters33 );
                try
                {
                    return await ((Task<StartTaskResponse>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for StopTask(int).
            /// </summary>
            static readonly Type[] ______typeParameters34 = new Type[] { typeof(int) };

            /// <inheritdoc />
            public async Task<string> StopTask(int taskId)
            {
                var ______arguments = new object[] { taskId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("StopTask", ______typeParameters34 );
                try
                {
                    // StopTask returns a string, not a StartTaskResponse, so the two task calls
                    // have different result shapes.
                    return await ((Task<string>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <inheritdoc />
            public async Task<GetTaskListResponse[]> GetTaskList()
            {
                // GetTaskList takes no parameters, so the arguments and types are both empty.
                var ______arguments = new object[] {  };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetTaskList", Array.Empty<Type>() );
                try
                {
                    // The result is a task of an array of GetTaskListResponse; an empty list from
                    // the service would come back as an empty array or null depending on the
                    // response, which this method passes through unchanged.
                    return await ((Task<GetTaskListResponse[]>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for GetTaskQueueItemsStatus with an int[] parameter.
            /// </summary>
            static readonly Type[] ______typeParameters35 = new Type[] { typeof(int[]) };

            /// <inheritdoc />
            public async Task<GetTaskQueueItemsStatusResponse[]> GetTaskQueueItemsStatus(int[] taskQueueItemIds)
            {
                // The int array is stored as a single element, because an int[] cannot be
                // converted to object[]; for example {1, 2, 3} becomes one element at index 0, not
                // three.
                var ______arguments = new object[] { taskQueueItemIds };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetTaskQueueItemsStatus", ______typeParameters35 );
                try
                {
                    return await ((Task<GetTaskQueueItemsStatusResponse[]>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <inheritdoc />
            public async Task<GetTaskQueuesListResponse[]> GetTaskQueuesList()
            {
                // GetTaskQueuesList takes no parameters; the empty argument array pairs with
                // Array.Empty<Type>() on the next line.
                var ______arguments = new object[] {  };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetTaskQueuesList", Array.Empty<Type>() );
                try
                {
                    return await ((Task<GetTaskQueuesListResponse[]>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for GetUnfinishedTaskQueueItems(int taskQueueId).
            /// </summary>
            static readonly Type[] ______typeParameters36 = new Type[] { typeof(int) };

            /// <inheritdoc />
            public async Task<GetUnfinishedTaskQueueItemsResponse[]> GetUnfinishedTaskQueueItems(int taskQueueId)
            {
                // taskQueueId boxes to Int32 at index 0.
                var ______arguments = new object[] { taskQueueId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUnfinishedTaskQueueItems", ______typeParameters36 );
                try
                {
                    return await ((Task<GetUnfinishedTaskQueueItemsResponse[]>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for GetTaskInfo: two ints, taskQueueId then taskId.
            /// </summary>
            static readonly Type[] ______typeParameters37 = new Type[] { typeof(int), typeof(int) };

            /// <inheritdoc />
            public async Task<GetTaskInfoResponse[]> GetTaskInfo(int taskQueueId, int taskId)
            {
                // Both arguments are ints, so swapping taskQueueId and taskId would still match
                // the signature and silently exchange the ids; the order must follow the
                // interface.
                var ______arguments = new object[] { taskQueueId, taskId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetTaskInfo", ______typeParameters37 );
                try
                {
                    return await ((Task<GetTaskInfoResponse[]>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// From here on, each method is an explicit IMasterApi implementation. Calls through an
            /// IMasterApi reference dispatch to these bodies rather than to the public methods
            /// above, so any change in behavior must be made here as well. This array mirrors the
            /// RequestTokenAsync signature.
            /// </summary>
            static readonly Type[] ______typeParameters38 = new Type[] { typeof(object) };

            /// <inheritdoc />
            async Task<string> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.RequestTokenAsync(object credentials)
            {
                // Same packing as the public RequestTokenAsync: credentials is the only element.
                var ______arguments = new object[] { credentials };
                // The builder is given the bare interface method name, not the qualified explicit
                // name, so it resolves to the same interface method as the public version.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RequestTokenAsync", ______typeParameters38 );
                try
                {
                    return await ((Task<string>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    // Rethrows unchanged, keeping the original stack trace, just like the public
                    // methods.
                    throw;
                }
            }

            /// <inheritdoc />
            async Task<string> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetMasterVersionAsync()
            {
                // The explicit GetMasterVersionAsync takes no parameters, so both arrays are
                // empty.
                var ______arguments = new object[] {  };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetMasterVersionAsync", Array.Empty<Type>() );
                try
                {
                    return await ((Task<string>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit GetProjectListAsync, identical in content to the public
            /// one's but a separate array.
            /// </summary>
            static readonly Type[] ______typeParameters39 = new Type[] { typeof(string) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetProjectListAsync(string groupName)
            {
                // groupName is the only argument, at index 0.
                var ______arguments = new object[] { groupName };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetProjectListAsync", ______typeParameters39 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit GetProjectAsync(int).
            /// </summary>
            static readonly Type[] ______typeParameters40 = new Type[] { typeof(int) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetProjectAsync(int projectId)
            {
                // projectId boxes to Int32 at index 0.
                var ______arguments = new object[] { projectId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetProjectAsync", ______typeParameters40 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit ProjectExistsAsync(int).
            /// </summary>
            static readonly Type[] ______typeParameters41 = new Type[] { typeof(int) };

            /// <inheritdoc />
            async Task<JsonResult> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.ProjectExistsAsync(int projectId)
            {
                var ______arguments = new object[] { projectId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ProjectExistsAsync", ______typeParameters41 );
                try
                {
                    // Awaited as Task<JsonResult>, matching the interface return type.
                    return await ((Task<JsonResult>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Five-entry signature for the explicit UploadProjectVersionAsync, with bool? last.
            /// </summary>
            static readonly Type[] ______typeParameters42 = new Type[] { typeof(int), typeof(string), typeof(string), typeof(string), typeof(bool?) };

            /// <inheritdoc />
            async Task<IActionResult> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.UploadProjectVersionAsync(int projectId, string entryPoint, string version, string description, bool? isActual)
            {
                // Same positional order as the public version: projectId, entryPoint, version,
                // description, isActual.
                var ______arguments = new object[] { projectId, entryPoint, version, description, isActual };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UploadProjectVersionAsync", ______typeParameters42 );
                try
                {
                    return await ((Task<IActionResult>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit DownloadProjectAsync, two strings.
            /// </summary>
            static readonly Type[] ______typeParameters43 = new Type[] { typeof(string), typeof(string) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.DownloadProjectAsync(string projectId, string version)
            {
                // projectId and version at 0 and 1, which the two-string signature cannot check.
                var ______arguments = new object[] { projectId, version };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("DownloadProjectAsync", ______typeParameters43 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Four-string signature for the explicit UploadProject.
            /// </summary>
            static readonly Type[] ______typeParameters44 = new Type[] { typeof(string), typeof(string), typeof(string), typeof(string) };

            /// <inheritdoc />
            async Task<IActionResult> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.UploadProject(string entryPoint, string name, string description, string version)
            {
                // entryPoint, name, description, version in interface order.
                var ______arguments = new object[] { entryPoint, name, description, version };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UploadProject", ______typeParameters44 );
                try
                {
                    return await ((Task<IActionResult>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit GetValueByIdAsync: int, int?.
            /// </summary>
            static readonly Type[] ______typeParameters45 = new Type[] { typeof(int), typeof(int?) };

            /// <inheritdoc />
            async Task<string> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetValueByIdAsync(int dataId, int? agentId)
            {
                // agentId boxes to null when it has no value, giving for example {7, null} for
                // dataId 7.
                var ______arguments = new object[] { dataId, agentId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetValueByIdAsync", ______typeParameters45 );
                try
                {
                    return await ((Task<string>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit GetValueByKeyAsync: string, int?.
            /// </summary>
            static readonly Type[] ______typeParameters46 = new Type[] { typeof(string), typeof(int?) };

            /// <inheritdoc />
            async Task<string> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetValueByKeyAsync(string key, int? agentId)
            {
                // key at 0 and agentId at 1.
                var ______arguments = new object[] { key, agentId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetValueByKeyAsync", ______typeParameters46 );
                try
                {
                    return await ((Task<string>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit GetCredentialByIdAsync: int, int?.
            /// </summary>
            static readonly Type[] ______typeParameters47 = new Type[] { typeof(int), typeof(int?) };

            /// <inheritdoc />
            async Task<string> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetCredentialByIdAsync(int dataId, int? agentId)
            {
                // dataId is boxed at 0, with agentId at 1 as a boxed value or null.
                var ______arguments = new object[] { dataId, agentId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCredentialByIdAsync", ______typeParameters47 );
                try
                {
                    return await ((Task<string>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit GetCredentialByKeyAsync: string, int?.
            /// </summary>
            static readonly Type[] ______typeParameters48 = new Type[] { typeof(string), typeof(int?) };

            /// <inheritdoc />
            async Task<string> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetCredentialByKeyAsync(string key, int? agentId)
            {
                // key at 0 and agentId at 1.
                var ______arguments = new object[] { key, agentId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetCredentialByKeyAsync", ______typeParameters48 );
                try
                {
                    return await ((Task<string>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit SetValueByIdAsync: int, string.
            /// </summary>
            static readonly Type[] ______typeParameters49 = new Type[] { typeof(int), typeof(string) };

            /// <inheritdoc />
            async Task global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.SetValueByIdAsync(int dataId, string value)
            {
                var ______arguments = new object[] { dataId, value };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetValueByIdAsync", ______typeParameters49 );
                try
                {
                    // Awaited as a non-generic Task; only completion or an exception comes back.
                    await ((Task)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit UpdateDataByIdAsync, ending in the nullable DataType.
            /// </summary>
            static readonly Type[] ______typeParameters50 = new Type[] { typeof(int), typeof(string), typeof(string), typeof(DataType?) };

            /// <inheritdoc />
            async Task global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.UpdateDataByIdAsync(int dataId, string value, string description, DataType? type)
            {
                // dataId, value, description, type in order; an absent type becomes null.
                var ______arguments = new object[] { dataId, value, description, type };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateDataByIdAsync", ______typeParameters50 );
                try
                {
                    await ((Task)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit SetValueByKeyAsync: two strings.
            /// </summary>
            static readonly Type[] ______typeParameters51 = new Type[] { typeof(string), typeof(string) };

            /// <inheritdoc />
            async Task global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.SetValueByKeyAsync(string key, string value)
            {
                // key must stay at 0 and value at 1, since the signature cannot tell them apart.
                var ______arguments = new object[] { key, value };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetValueByKeyAsync", ______typeParameters51 );
                try
                {
                    await ((Task)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit UpdateOrCreateDataByKeyAsync: three strings and
            /// DataType?.
            /// </summary>
            static readonly Type[] ______typeParameters52 = new Type[] { typeof(string), typeof(string), typeof(string), typeof(DataType?) };

            /// <inheritdoc />
            async Task global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.UpdateOrCreateDataByKeyAsync(string key, string value, string description, DataType? type)
            {
                // key, value, description, type in that order.
                var ______arguments = new object[] { key, value, description, type };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateOrCreateDataByKeyAsync", ______typeParameters52 );
                try
                {
                    await ((Task)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit GetDataListAsync(string).
            /// </summary>
            static readonly Type[] ______typeParameters53 = new Type[] { typeof(string) };

            /// <inheritdoc />
            async Task<IEnumerable<object>> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetDataListAsync(string groupName)
            {
                var ______arguments = new object[] { groupName };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetDataListAsync", ______typeParameters53 );
                try
                {
                    // Items come back as IEnumerable<object>, so callers cast or inspect each
                    // element.
                    return await ((Task<IEnumerable<object>>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit GetElementFromQueueAsync: string, string, int?, string.
            /// </summary>
            static readonly Type[] ______typeParameters54 = new Type[] { typeof(string), typeof(string), typeof(int?), typeof(string) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetElementFromQueueAsync(string queueName, string reference, int? priority, string comment)
            {
                // priority at index 2 is null when it has no value.
                var ______arguments = new object[] { queueName, reference, priority, comment };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetElementFromQueueAsync", ______typeParameters54 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit GetElementFromQueueExtAsync, the four entries above plus
            /// bool?.
            /// </summary>
            static readonly Type[] ______typeParameters55 = new Type[] { typeof(string), typeof(string), typeof(int?), typeof(string), typeof(bool?) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetElementFromQueueExtAsync(string queueName, string reference, int? priority, string comment, bool? useReferenceStartsWith)
            {
                // useReferenceStartsWith is last at index 4.
                var ______arguments = new object[] { queueName, reference, priority, comment, useReferenceStartsWith };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetElementFromQueueExtAsync", ______typeParameters55 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Nine-entry signature for the explicit PushElementToQueueAsync.
            /// </summary>
            static readonly Type[] ______typeParameters56 = new Type[] { typeof(string), typeof(string), typeof(int?), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool?), typeof(int?) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.PushElementToQueueAsync(string queueName, string data, int? priority, string postponeDate, string deadlineDate, string comment, string reference, bool? isReferenceUnique, int? slaTotal)
            {
                // Same nine positions as the public method, with the nullable values at 2, 7 and
                // 8.
                var ______arguments = new object[] { queueName, data, priority, postponeDate, deadlineDate, comment, reference, isReferenceUnique, slaTotal };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PushElementToQueueAsync", ______typeParameters56 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Ten-entry signature for the explicit PushElementToQueueFromBodyDataAsync, with
            /// object data at entry 1.
            /// </summary>
            static readonly Type[] ______typeParameters57 = new Type[] { typeof(string), typeof(object), typeof(int?), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool?), typeof(bool?), typeof(int?) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.PushElementToQueueFromBodyDataAsync(string queueName, object data, int? priority, string postponeDate, string deadlineDate, string comment, string reference, bool? isReferenceUnique, bool? createNewQueue, int? slaTotal)
            {
                // createNewQueue at 8 and slaTotal at 9, matching the type array entry for entry.
                var ______arguments = new object[] { queueName, data, priority, postponeDate, deadlineDate, comment, reference, isReferenceUnique, createNewQueue, slaTotal };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PushElementToQueueFromBodyDataAsync", ______typeParameters57 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit PushElementToQueueExtAsync, a single input object.
            /// </summary>
            static readonly Type[] ______typeParameters58 = new Type[] { typeof(QueueItemPushApiInputData) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.PushElementToQueueExtAsync(QueueItemPushApiInputData inputData)
            {
                // inputData is the only element.
                var ______arguments = new object[] { inputData };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PushElementToQueueExtAsync", ______typeParameters58 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit PushDraftToQueueAsync.
            /// </summary>
            static readonly Type[] ______typeParameters59 = new Type[] { typeof(PushDraftElementToQueueRequest) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.PushDraftToQueueAsync(PushDraftElementToQueueRequest inputData)
            {
                // The draft request object is the only element.
                var ______arguments = new object[] { inputData };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PushDraftToQueueAsync", ______typeParameters59 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit ConfirmQueueItemProcessFinishAsync, with the non-nullable
            /// bool at entry 1.
            /// </summary>
            static readonly Type[] ______typeParameters60 = new Type[] { typeof(string), typeof(bool), typeof(string), typeof(int?) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.ConfirmQueueItemProcessFinishAsync(string id, bool isSuccess, string errorComment, int? errorType)
            {
                // isSuccess boxes to a Boolean, which always has a value, and errorType is null
                // when absent.
                var ______arguments = new object[] { id, isSuccess, errorComment, errorType };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ConfirmQueueItemProcessFinishAsync", ______typeParameters60 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit ConfirmQueueItemProcessFinishExtAsync.
            /// </summary>
            static readonly Type[] ______typeParameters61 = new Type[] { typeof(QueueItemConfirmApiInputData) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.ConfirmQueueItemProcessFinishExtAsync(QueueItemConfirmApiInputData inputData)
            {
                // The confirmation object is the only element.
                var ______arguments = new object[] { inputData };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ConfirmQueueItemProcessFinishExtAsync", ______typeParameters61 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit CancelQueueItemAsync: string id, string comment.
            /// </summary>
            static readonly Type[] ______typeParameters62 = new Type[] { typeof(string), typeof(string) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.CancelQueueItemAsync(string id, string comment)
            {
                // id at 0 and comment at 1.
                var ______arguments = new object[] { id, comment };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CancelQueueItemAsync", ______typeParameters62 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit GetQueueItemStatusAsync(int).
            /// </summary>
            static readonly Type[] ______typeParameters63 = new Type[] { typeof(int) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetQueueItemStatusAsync(int id)
            {
                // id boxes to Int32 at index 0.
                var ______arguments = new object[] { id };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetQueueItemStatusAsync", ______typeParameters63 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Twelve-entry signature for the explicit GetQueueItemsByFiltersAsync; it must stay
            /// identical in order to the public method's array.
            /// </summary>
            static readonly Type[] ______typeParameters64 = new Type[] { typeof(string), typeof(int?), typeof(string), typeof(string), typeof(string), typeof(int?), typeof(string), typeof(string), typeof(QueueItemErrorType?), typeof(string), typeof(bool?), typeof(int?) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetQueueItemsByFiltersAsync(string queueName, int? maxItems, string statuses, string creationStartDate, string creationEndDate, int? priority, string reference, string comment, QueueItemErrorType? errorType, string errorComment, bool? useReferenceStartsWith, int? skipItems)
            {
                // Same twelve positions as the public method, from queueName at 0 to skipItems at
                // 11.
                var ______arguments = new object[] { queueName, maxItems, statuses, creationStartDate, creationEndDate, priority, reference, comment, errorType, errorComment, useReferenceStartsWith, skipItems };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetQueueItemsByFiltersAsync", ______typeParameters64 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit RetryTimedOutItemAsync: int with two DateTime?.
            /// </summary>
            static readonly Type[] ______typeParameters65 = new Type[] { typeof(int), typeof(DateTime?), typeof(DateTime?) };

            /// <inheritdoc />
            async Task global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.RetryTimedOutItemAsync(int id, DateTime? postponeDate, DateTime? deadlineDate)
            {
                // Unset dates box to null.
                var ______arguments = new object[] { id, postponeDate, deadlineDate };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RetryTimedOutItemAsync", ______typeParameters65 );
                try
                {
                    await ((Task)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit SetCommentForElementAsync: two strings.
            /// </summary>
            static readonly Type[] ______typeParameters66 = new Type[] { typeof(string), typeof(string) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.SetCommentForElementAsync(string itemId, string comment)
            {
                // itemId at 0 and comment at 1.
                var ______arguments = new object[] { itemId, comment };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("SetCommentForElementAsync", ______typeParameters66 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit PostponeElementAsync: string, string, int?.
            /// </summary>
            static readonly Type[] ______typeParameters67 = new Type[] { typeof(string), typeof(string), typeof(int?) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.PostponeElementAsync(string itemId, string postponeDate, int? priority)
            {
                // itemId, postponeDate, priority in order.
                var ______arguments = new object[] { itemId, postponeDate, priority };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PostponeElementAsync", ______typeParameters67 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit RecognizeAsync: string plus IFormFile.
            /// </summary>
            static readonly Type[] ______typeParameters68 = new Type[] { typeof(string), typeof(IFormFile) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.RecognizeAsync(string templateName, IFormFile @file)
            {
                // templateName at 0 and the file at 1.
                var ______arguments = new object[] { templateName, @file };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RecognizeAsync", ______typeParameters68 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit FilesAsync: string plus IFormFile.
            /// </summary>
            static readonly Type[] ______typeParameters69 = new Type[] { typeof(string), typeof(IFormFile) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.FilesAsync(string processName, IFormFile @file)
            {
                // processName at 0 and the file at 1.
                var ______arguments = new object[] { processName, @file };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("FilesAsync", ______typeParameters69 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit GetResultItemByIdAsync; the CancellationToken entry lets
            /// Refit treat that argument as the request's cancellation token.
            /// </summary>
            static readonly Type[] ______typeParameters70 = new Type[] { typeof(System.Guid), typeof(CancellationToken) };

            /// <inheritdoc />
            async Task<HttpResponseMessage> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetResultItemByIdAsync(System.Guid id, CancellationToken cancellationToken)
            {
                // The Guid and the token are both boxed into the array.
                var ______arguments = new object[] { id, cancellationToken };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetResultItemByIdAsync", ______typeParameters70 );
                try
                {
                    return await ((Task<HttpResponseMessage>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit StartTask(int); together with the { string } array below,
            /// it picks the overload.
            /// </summary>
            static readonly Type[] ______typeParameters71 = new Type[] { typeof(int) };

            /// <inheritdoc />
            async Task<StartTaskResponse> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.StartTask(int taskId)
            {
                // taskId boxes to Int32.
                var ______arguments = new object[] { taskId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("StartTask", ______typeParameters71 );
                try
                {
                    return await ((Task<StartTaskResponse>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit StartTask(string).
            /// </summary>
            static readonly Type[] ______typeParameters72 = new Type[] { typeof(string) };

            /// <inheritdoc />
            async Task<StartTaskResponse> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.StartTask(string taskName)
            {
                // A null taskName still selects this overload, because the choice comes from the
                // type array.
                var ______arguments = new object[] { taskName };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("StartTask", ______typeParameters72 );
                try
                {
                    return await ((Task<StartTaskResponse>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit StopTask(int).
            /// </summary>
            static readonly Type[] ______typeParameters73 = new Type[] { typeof(int) };

            /// <inheritdoc />
            async Task<string> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.StopTask(int taskId)
            {
                var ______arguments = new object[] { taskId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("StopTask", ______typeParameters73 );
                try
                {
                    // Returns a string, unlike StartTask's StartTaskResponse.
                    return await ((Task<string>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <inheritdoc />
            async Task<GetTaskListResponse[]> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetTaskList()
            {
                // The explicit GetTaskList takes no parameters, so both arrays are empty.
                var ______arguments = new object[] {  };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetTaskList", Array.Empty<Type>() );
                try
                {
                    return await ((Task<GetTaskListResponse[]>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit GetTaskQueueItemsStatus(int[]).
            /// </summary>
            static readonly Type[] ______typeParameters74 = new Type[] { typeof(int[]) };

            /// <inheritdoc />
            async Task<GetTaskQueueItemsStatusResponse[]> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetTaskQueueItemsStatus(int[] taskQueueItemIds)
            {
                // The int array is one element, not spread across the object array.
                var ______arguments = new object[] { taskQueueItemIds };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetTaskQueueItemsStatus", ______typeParameters74 );
                try
                {
                    return await ((Task<GetTaskQueueItemsStatusResponse[]>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <inheritdoc />
            async Task<GetTaskQueuesListResponse[]> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetTaskQueuesList()
            {
                // The explicit GetTaskQueuesList takes no parameters.
                var ______arguments = new object[] {  };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetTaskQueuesList", Array.Empty<Type>() );
                try
                {
                    return await ((Task<GetTaskQueuesListResponse[]>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit GetUnfinishedTaskQueueItems(int).
            /// </summary>
            static readonly Type[] ______typeParameters75 = new Type[] { typeof(int) };

            /// <inheritdoc />
            async Task<GetUnfinishedTaskQueueItemsResponse[]> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetUnfinishedTaskQueueItems(int taskQueueId)
            {
                // taskQueueId boxes to Int32 at index 0.
                var ______arguments = new object[] { taskQueueId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUnfinishedTaskQueueItems", ______typeParameters75 );
                try
                {
                    return await ((Task<GetUnfinishedTaskQueueItemsResponse[]>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }

            /// <summary>
            /// Signature for the explicit GetTaskInfo: two ints.
            /// </summary>
            static readonly Type[] ______typeParameters76 = new Type[] { typeof(int), typeof(int) };

            /// <inheritdoc />
            async Task<GetTaskInfoResponse[]> global::ObsaNex.MasterConnection.MasterConnectors.IMasterApi.GetTaskInfo(int taskQueueId, int taskId)
            {
                // taskQueueId must stay at 0 and taskId at 1, since the signature cannot tell two
                // ints apart.
                var ______arguments = new object[] { taskQueueId, taskId };
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetTaskInfo", ______typeParameters76 );
                try
                {
                    // The task info comes back as an array of GetTaskInfoResponse, passed through
                    // unchanged.
                    return await ((Task<GetTaskInfoResponse[]>)______func(this.Client, ______arguments)).ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw;
                }
            }
        }
    }
}
