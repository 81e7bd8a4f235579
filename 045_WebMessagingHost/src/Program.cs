using WebMessagingHost;
using WebMessagingHost.Route;
using WebMessagingHost.Services;

// Command line: --Port <n> (default 5176).
var builder = Host.CreateApplicationBuilder(args);
builder.Services.AddSingleton<IConnectionManager, ConnectionManager>();
builder.Services.AddSingleton<IRouter, Router>();
builder.Services.AddSingleton<IWebSocketServer, WebSocketServer>();
builder.Services.AddHostedService<WebHostService>();
builder.Build().Run();
