// Stand-in for the game's server: serves the game's four SOAP web services at the paths of their
// built-in addresses. Usage:
//   dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:5080 [--data DIR] [--version a.b.c.d]
// --data (default: a folder "data" beside GameServer.dll) keeps state.json; --version is what
// VersionWS.GetLastestVersion answers (default 1.1.8.3). Both can also be set as the settings
// "data" and "version" (appsettings.json or environment variables).
using GameServer;
using SoapCore;

var builder = WebApplication.CreateBuilder(args);
string dataDir = Path.GetFullPath(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"));
string version = builder.Configuration["version"] ?? "1.1.8.3";

builder.Services.AddSoapCore();
builder.Services.AddSingleton(new Store(dataDir));
builder.Services.AddSingleton(new ServerSettings(version));
builder.Services.AddSingleton<CampaignWS>();
builder.Services.AddSingleton<HighscoreWS>();
builder.Services.AddSingleton<LevelWS>();
builder.Services.AddSingleton<VersionWS>();

var app = builder.Build();
var soap = (IApplicationBuilder)app;
const string basePath = "/Webservices/Arkanoid/";
soap.UseSoapEndpoint<CampaignWS>(basePath + "CampaignWS.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
soap.UseSoapEndpoint<HighscoreWS>(basePath + "HighscoreWS.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
soap.UseSoapEndpoint<LevelWS>(basePath + "LevelWS.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
soap.UseSoapEndpoint<VersionWS>(basePath + "VersionWS.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);

Console.WriteLine($"Game server stand-in: data in {dataDir}, latest version {version}");
app.Run();
