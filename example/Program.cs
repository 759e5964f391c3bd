using Aldavo.Brinebex.Identity.JwtBearer;
using Aldavo.Labs.AspNetCore.ApiDocs;
using Aldavo.Labs.AspNetCore.ApiDocs.Configuration;
using Aldavo.Labs.AspNetCore.ConfigurationBuilder;
using Aldavo.Labs.AspNetCore.Cors;
using Aldavo.Labs.AspNetCore.EndpointRouting;
using Aldavo.Labs.AspNetCore.EndpointRouting.Configuration;
using Aldavo.Labs.AspNetCore.Hub;
using Aldavo.Labs.AspNetCore.Hub.Interfaces;
using Aldavo.Labs.AspNetCore.Middlewares.ExceptionsMiddleware;
using Aldavo.Labs.AspNetCore.Middlewares.SecurityHeaders;
using Aldavo.Labs.Services.Logger;
using Aldavo.Labs.Services.Serializer.JsonSerializer;
using Example.Docs;
using Example.Hubs;

const string NotificationsHubPath = "/hubs/notifications";

var builder = WebApplication.CreateBuilder(args);

// Console logs in development; in production also the SQL Server sink of the "Logs" connection string.
builder.Host.UseAldavoLabsLogger("Logs", "Logs");

// appsettings.json and every JSON file of the Config folder, with the environment variables over them.
builder.BuildConfiguration(options => options.Root = builder.Environment.ContentRootPath);
builder.Services.RegisterConfigurations();

// API answers are written as the JSON serializer service writes them.
var jsonOptions = builder.Services.AddJsonSerializer();
builder.Services
    .AddEndpointRoutingControllers(EndpointRoutingMode.ControllersOnly, "Example.Endpoints", "api")
    .AddNewtonsoftJson(options => jsonOptions.Configure(options.SerializerSettings));
builder.Services.AddApiDocs(settings =>
{
    settings.Title = "Example back end";
    settings.RoutePrefix = "api";
    settings.AuthenticationMode = ApiDocsAuthenticationMode.BrinebexIdentity;
    settings.AddDocumentFilter<HubsDocumentFilter>(new object[] { new[] { NotificationsHubPath } });
});
builder.Services.AddCorsPolicy();
builder.Services.AddSecurityHeaders();
builder.Services.AddExceptionMiddleware();
builder.Services.AddAuthentication().AddBrinebexIdentityJwtBearer();

// SignalR, with the Redis backplane when LabsHub:UseBackplane is set.
builder.Services.AddLabsHub(builder.Configuration.GetSection("LabsHub"));
builder.Services.AddSingleton<ILabsMessageSender, NotificationsSender>();

var app = builder.Build();

app.UseRouting();
app.UseExceptionMiddleware();
app.UseApiDocs();
app.UseCorsPolicy();
app.UseSecurityHeadersMiddleware();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.MapLabsHub<NotificationsHub>(NotificationsHubPath);

app.Run();
