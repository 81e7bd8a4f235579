using System.IO.Pipes;
using System.Runtime;
using Activities.Web.Core.HostExchangeData;
using Activities.Web.Core.Rpc;
using Newtonsoft.Json.Linq;

namespace Web.Core.Browsers.Chromium;

/// <summary>
/// This class defines methods for communication with ChromiumMessagingServer.
/// </summary>
/// <see cref="WebSocketMessagingServer"/>
/// <see cref="NativeMessagingHost"/>
/// <see cref="NamedPipeMessagingServer"/>
internal static class ChromiumMessagingClient
{
    private const string _eventNotFiredString = "event not fired";
    internal const string CompleteMessage = "complete";
    internal const string DisconnectMessage = "disconnect";
    /// <summary>
    /// Compared verbatim against extension replies; changing this text breaks matching in the event
    /// catcher.
    /// </summary>
    internal const string PortDisconnectedMessage = "Узел обмена данными был отсоединен!";
    internal const int DefaultTimeout = 15000;

    /// <summary>
    /// Проверка, существует ли pipeServer.
    /// </summary>
    /// <param name="pipeName"></param>
    /// <returns>Возвращает true, если pipeServer запущен, иначе false</returns>
    private static bool Ping(string pipeName)
    {
        try
        {
            // Each ping opens and closes a fresh connection, waiting at most 1000 ms.
            using var pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
            pipeClient.Connect(1000);
            return pipeClient.IsConnected;
        }
        catch (Exception e) when (e is TimeoutException or IOException)
        {
            return false;
        }
    }

    /// <summary>
    /// Проверка, запущен ли pipeServer с заданным портом.
    /// </summary>
    /// <param name="pipeName">Имя порта, к которому ожидается подключение.</param>
    /// <returns>Возвращает true, если сервер на связи, иначе false</returns>
    public static bool IsAvailable(string pipeName) => Ping(pipeName);

    /// <summary>
    /// Получение списка доступных портов в порядке приоритетности.
    /// </summary>
    /// <param name="defaultPipeName">Имя основного порта, к которому ожидается подключение.</param>
    /// <returns></returns>
    internal static List<string> GetAvailablePipeList(string defaultPipeName)
    {
        // create pipe names list
        var availablePipes = new List<string>();
        // Candidates are the base name, then base_2 through base_10, so at most ten browser
        // instances per name are found.
        for (int i = 1; i <= 10; i++)
        {
            availablePipes.Add(defaultPipeName + (i > 1 ? $"_{i}" : ""));
        }

        // filter active
        var activePipes = new System.Collections.Concurrent.ConcurrentBag<string>();
        // Pinged in parallel so ten 1-second timeouts cost about one second; the bag gives no
        // order, so the result is rebuilt in priority order from the candidate list.
        Parallel.ForEach(availablePipes, pipename =>
        {
            try
            {
                if (Ping(pipename))
                {
                    activePipes.Add(pipename);
                }
            }
            catch
            {
                /* ignored */
            }
        });

        return availablePipes.Where(activePipes.Contains).ToList();
    }

    /// <summary>
    /// Check the version of the chromium extension.
    /// </summary>
    /// <param name="pipeName"></param>
    /// <returns>Returns the version of the chromium extension.</returns>
    public static Version ExtensionVersion(string pipeName)
    {
        Version version = null;
        var data = SendWithResponse(new CheckVersionFunction(pipeName, 0, DefaultTimeout))["message"];
        // Returns null when the reply has no values; a malformed version string makes the Version
        // constructor throw.
        if (data.HasValues)
            version = new Version(data["version"].ToString());
        return version;
    }

    /// <summary>
    /// Ожидание первого подключения расширения.
    /// </summary>
    /// <param name="defaultPipeName">Порт по умолчанию</param>
    /// <param name="ct">Токен отмены</param>
    /// <returns>Возвращает порт, подключенный к расширению</returns>
    public static string WaitFirstConnection(string defaultPipeName, CancellationToken ct)
    {

        // Spins without delay between rounds; each round pings all candidate pipes. Returns null
        // on cancellation.
        while (!ct.IsCancellationRequested)
        {
            var availablePipes = SendWithResponseToAll(new PingFunction(defaultPipeName, 0, 1000));
            if (availablePipes.Any())
            {
                return availablePipes.First().Key;
            }
        }

        return null;
    }

    /// <summary>
    /// Ожидание подключения расширения.
    /// </summary>
    /// <param name="pipeName">Имя pipe сервера.</param>
    /// <param name="ct">Токен отмены</param>
    public static void WaitForConnection(string pipeName, CancellationToken ct)
    {
        while (!IsAvailable(pipeName))
        {
            if (ct.IsCancellationRequested)
            {
                return;
            }

            // Polls every 500 ms; cancellation is only checked between pings, each of which can
            // block up to 1000 ms.
            Task.Delay(500).Wait();
        }
    }

    /// <summary>
    /// Отправка сообщения с ожиданием ответа во все доступные браузеры.
    /// </summary>
    /// <exception cref="ArgumentNullException"/>
    /// <returns>
    /// Возвращает результат выполнения функции для каждого расширения.
    /// Ключом является имя pipe, возвращающего результат.
    /// </returns>
    public static Dictionary<string, JObject> SendWithResponseToAll(AbstractFunction function)
    {
        var availablePipes = GetAvailablePipeList(function.PipeName);
        if (!availablePipes.Any())
        {
            return new();
        }

        // send parallel
        var results = new System.Collections.Concurrent.ConcurrentDictionary<string, JObject>();
        Parallel.ForEach(availablePipes, pipename =>
        {
            // Each pipe gets a clone addressed to it, so the shared function is never mutated
            // across threads.
            var nextPipeFunction = function.Clone(pipename);
            try
            {
                // Failing pipes are dropped silently, so the result may hold fewer pipes than were
                // available.
                results[pipename] = SendWithResponse(nextPipeFunction);
            }
            catch
            {
                /* ignored */
            }
        });

        return new (results);
    }

    /// <summary>
    /// Отправление в расширение <see cref="AbstractFunction"/> с ожиданием ответа. 
    /// </summary>
    /// <param name="function">Функция для отправки</param>
    /// <returns>
    /// Ответное сообщение в формате <see cref="JObject"/>.
    /// </returns>
    /// <exception cref="ArgumentNullException"/>
    public static JObject SendWithResponse(AbstractFunction function)
    {
        if (function == null)
            throw new ArgumentNullException("Функция для отправки на Pipe пустая!");

        if (string.IsNullOrWhiteSpace(function.PipeName))
            throw new Exception("Пустой PipeName");

        var pipeName = function.PipeName;

        using var pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
        if (!pipeClient.IsConnected)
        {
            if (function.TimeoutMs > 0)
            {
                // Connect is skipped only if IsConnected is already true. A timeout of 0 or less
                // connects with no limit and can block forever.
                pipeClient.Connect(function.TimeoutMs);
            }
            else
            {
                pipeClient.Connect();
            }
        }
        try
        {
            return
                OperatingSystem.IsWindows() ? ExchangeMessageWindows(pipeClient, function).GetAwaiter().GetResult() :
                ExchangeMessageLinuxAsync(pipeClient, function).GetAwaiter().GetResult();
        }
        catch (StreamJsonRpc.ConnectionLostException)
        {
            // On lost JSON-RPC connection the whole call is retried by recursion, without a limit.
            return SendWithResponse(function);
        }
    }

    private static Task<JObject> ExchangeMessageWindows(NamedPipeClientStream pipeClient, AbstractFunction function)
    {
        using (var reader = new StreamReader(pipeClient))
        using (var writer = new StreamWriter(pipeClient))
        {
            writer.AutoFlush = true;

            // Messages are one JSON object per line in each direction.
            writer.WriteLine(function.ToJsonString());
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
                pipeClient.WaitForPipeDrain();
            
            JObject result;
            if (function.TimeoutMs > 0)
            {
                var readTask = reader.ReadLineAsync();
                // Only the read is time-limited; on timeout the pending read is abandoned and
                // disposing the reader closes the pipe.
                if (readTask.Wait(function.TimeoutMs))
                {
                    result = JObject.Parse(readTask.Result);
                }
                else
                {
                    throw new TimeoutException();
                }
            }
            else
            {
                result = JObject.Parse(reader.ReadLine());
            }

            // Runs synchronously; the Task wrapper only matches the other exchange's signature.
            return Task.FromResult(result);
        }
    }

    private static async Task<JObject> ExchangeMessageLinuxAsync(NamedPipeClientStream pipeClient, AbstractFunction function)
    {
        using var nativeMessagingHost = new JsonRpcNativeMessagingHost(
            StreamJsonRpc.JsonRpc.Attach(pipeClient));

        // No token source for non-positive timeouts, so the call waits indefinitely.
        using var tokenSource = function.TimeoutMs > 0
                ? new CancellationTokenSource(function.TimeoutMs)
                : null;

        return JObject.Parse(
            await nativeMessagingHost.ExecuteFunctionAsync(
                function.ToJsonString(),
                tokenSource?.Token ?? CancellationToken.None));
    }

    /// <summary>
    /// Periodically send the same <paramref name="function"/> until get the result.
    /// </summary>
    /// <param name="function">The function that will be re-sent.</param>
    /// <param name="timeout">Time between sending a responses.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>
    /// <see cref="JObject"/> with the received data.
    /// </returns>
    [Obsolete("Use PollingSendWithResponse(Func<AbstractFunction>, int, CancellationToken) overload.")]
    public static JObject PollingSendWithResponse(AbstractFunction function, int timeout, CancellationToken ct)
        => PollingSendWithResponse(() => function, timeout, ct);

    /// <summary>
    /// Periodically send <paramref name="functionFactory"/> until get the result.
    /// </summary>
    /// <param name="functionFactory">The function that will be re-executed (a new object instance will be created).</param>
    /// <param name="timeout">Time between sending a responses.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>
    /// <see cref="JObject"/> with the received data.
    /// </returns>
    /// <exception cref="Exception"/>
    /// <exception cref="ArgumentNullException"/>
    public static JObject PollingSendWithResponse(Func<AbstractFunction> functionFactory, int timeout, CancellationToken ct)
    {
        JObject result = null;
        while (!ct.IsCancellationRequested)
        {
            var data = SendWithResponse(functionFactory.Invoke())["message"];
            var answer = data.ToString();

            // "complete" counts as a result, and then yields an empty object rather than
            // event data.
            if (data.HasValues || answer == CompleteMessage)
            {
                return data.HasValues ? data.ToObject<JObject>() : new JObject();
            }
            else if (answer != _eventNotFiredString)
            {
                throw new Exception(answer);
            }

            // Sleeps between attempts, so a reply can lag by up to this many milliseconds.
            Task.Delay(timeout).Wait();
        }

        return result;
    }

    private static NamedPipeClientStream CreatePipeConnection(string pipeName)
    {
        NamedPipeClientStream pipeClient;
        for (int i = 1; i <= 10; i++)
        {
            // Uses the same naming scheme as GetAvailablePipeList: base, then base_2 to base_10.
            var pipeNameExpanse = pipeName + (i > 1 ? $"_{i}" : "");

            try
            {
                pipeClient = new NamedPipeClientStream(".", pipeNameExpanse, PipeDirection.InOut);
            }
            catch (Exception)
            {
                continue;
            }

            return pipeClient;
        }

        throw new Exception("FATAL All pipes are busy");
    }
}
