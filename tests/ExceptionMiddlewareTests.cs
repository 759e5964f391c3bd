/*
 * Hosts a minimal web application on a free local port with one controller and the exception
 * middleware. It checks that a 404 the controller returns with its own JSON body reaches the
 * client untouched. The middleware sits between routing and the mapped controllers, so the
 * controller's response passes through it.
 */
using System.Net;
using Aldavo.Labs.AspNetCore.Middlewares.ExceptionsMiddleware;
using Aldavo.Labs.Services.Serializer.JsonSerializer;
using Backend.Tests.Infrastructure;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Backend.Tests;

[ApiController]
[Route("notes")]
public class NotesController : ControllerBase
{
    [HttpGet("{id:int}")]
    public IActionResult Get(int id) => NotFound(new { reason = $"no note {id}" });
}

public class ExceptionMiddlewareTests
{
    [Fact]
    public async Task ANotFoundAnswerWithItsOwnBodyIsLeftAsItIs()
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls($"http://127.0.0.1:{ServiceProcess.FreePort()}");
        // Controllers from the test assembly are added as an application part, since the entry
        // assembly is the test runner.
        builder.Services.AddControllers().AddApplicationPart(typeof(NotesController).Assembly);
        builder.Services.AddJsonSerializer();
        builder.Services.AddSingleton(Serilog.Log.Logger);
        builder.Services.AddExceptionMiddleware();
        await using WebApplication app = builder.Build();
        app.UseRouting();
        app.UseExceptionMiddleware();
        app.MapControllers();
        await app.StartAsync();
        using HttpClient client = new();

        HttpResponseMessage response = await client.GetAsync(app.Urls.Single() + "/notes/7");

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        // The body is exactly the controller's, not replaced by a problem document.
        Assert.Equal("{\"reason\":\"no note 7\"}", await response.Content.ReadAsStringAsync());
    }
}
