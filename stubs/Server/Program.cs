// Stand-in for the app's REST backend: the routes the app calls (mapped below), answered from a Store
// loaded from the data file named at start. Binds 127.0.0.1 only.
// Run: dotnet run --project stubs/Server -- --port 5080 --data stubs/Server/example-data.json
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Dorviro.Server
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var config = new ConfigurationBuilder().AddCommandLine(args).Build();
            Build(config["data"], int.Parse(config["port"])).Run();
        }

        /// <summary>
        /// Builds the server on http://127.0.0.1:port (port 0 picks a free one; after StartAsync the
        /// bound address is in app.Urls; its Store is in app.Services). The caller starts and stops it.
        /// </summary>
        public static WebApplication Build(string dataFile, int port)
        {
            var store = new Store(dataFile);
            var filesFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), "files");

            var builder = WebApplication.CreateBuilder();
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            app.Urls.Add("http://127.0.0.1:" + port);

            #region ### SIGN-IN AND FILES (anonymous) ###

            app.MapPost("api/v1/users/authenticate", (JsonObject body) =>
            {
                var user = store.FindUser((string)body["username"]);
                if (user == null || (string)user["password"] != (string)body["password"])
                {
                    return Results.Text("Wrong username or password", statusCode: 401);
                }
                if (!(bool)user["active"])
                {
                    return Results.Text("Inactive user", statusCode: 500);
                }
                // The token stays accepted until a refresh drops it; the expiresIn in the answer
                // is never checked.
                return Results.Ok(Identity(user, store.IssueToken((int)user["id"])));
            });

            app.MapPost("api/v1/users/refresh", (JsonObject body) =>
            {
                var token = (string)body["accessToken"];
                var userId = store.UserOf(token);
                if (userId == null)
                {
                    return Results.Text("Unknown token", statusCode: 401);
                }
                store.DropToken(token);
                return Results.Ok(Identity(store.FindUser(userId.Value), store.IssueToken(userId.Value)));
            });

            // Reference data is served before sign-in too: the app synchronises at its start, before the login page.
            app.MapGet("api/v1/sync/{entity}", (string entity, string since) =>
                List(store.Rows(entity, since == null ? null : Store.ParseDate(since))));

            app.MapGet("files/{name}", (string name) =>
            {
                var path = Path.Combine(filesFolder, Path.GetFileName(name));
                if (!File.Exists(path))
                {
                    return Results.Text("Not found", statusCode: 404);
                }
                if (!new FileExtensionContentTypeProvider().TryGetContentType(path, out var contentType))
                {
                    contentType = "application/octet-stream";
                }
                return Results.File(path, contentType);
            });

            #endregion

            #region ### PROTECTED ROUTES ###

            var api = app.MapGroup("api/v1").AddEndpointFilter(async (context, next) =>
            {
                var header = context.HttpContext.Request.Headers.Authorization.ToString();
                var token = header.StartsWith("Bearer ") ? header.Substring(7) : null;
                if (store.UserOf(token) == null || store.RefuseCall())
                {
                    return Results.Text("Unknown token", statusCode: 401);
                }
                return await next(context);
            });

            api.MapPost("activities", (JsonObject body) => store.Save("activity", body));
            api.MapGet("activities", () => List(store.Rows("activity", null)));

            api.MapPost("surveys", (JsonObject body) => store.Save("survey", body));
            api.MapGet("surveys", () => List(store.Rows("survey", null)));

            api.MapPost("accounts", (JsonObject body) =>
            {
                if (store.Exists("account", body, "code", "name"))
                {
                    return Results.Text("Account code or name already exists", statusCode: 409);
                }
                return Results.Ok(store.Save("account", body));
            });
            api.MapGet("accounts", () => List(store.Rows("account", null)));

            // Each OTP row gets a new server id; refId carries the id the client posted.
            api.MapPost("otpdata", (JsonObject body) =>
            {
                var result = new List<JsonObject>();
                foreach (JsonObject otp in body["otpDataDetail"].AsArray().ToList())
                {
                    otp.Parent.AsArray().Remove(otp);
                    otp["refId"] = otp["id"]?.DeepClone();
                    otp["id"] = 0;
                    otp["isUploaded"] = true;
                    result.Add(store.Save("otp", otp));
                }
                return new { result };
            });
            api.MapGet("otpdata", () => List(store.Rows("otp", null)));

            // No SMS is sent: the message is recorded under "sentotp" and written on the console.
            api.MapPost("otp-config/sendotp", (JsonObject body) =>
            {
                store.Save("sentotp", body);
                Console.WriteLine($"SMS to {body["phoneNo"]}: {body["message"]}");
                return new { sent = true };
            });
            api.MapGet("otp-config/sendotp", () => List(store.Rows("sentotp", null)));

            // Nothing is recorded here: the answer only echoes the form's error field as its
            // status.
            api.MapPost("users/syncstatus", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                return new { status = form["error"].ToString() };
            });

            #endregion

            return app;
        }

        /// <summary>
        /// A ReadResponse: { total, data }.
        /// </summary>
        private static object List(List<JsonObject> rows)
        {
            return new { total = rows.Count, data = rows };
        }

        private static object Identity(JsonObject user, string accessToken)
        {
            return new
            {
                id = (int)user["id"],
                username = (string)user["username"],
                hashedPassword = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes((string)user["password"]))),
                accessToken,
                name = (string)user["name"],
                surname = (string)user["surname"],
                profilePhoto = (string)user["profilePhoto"],
                role = (int)user["role"],
                expiresIn = DateTimeOffset.Now.AddHours(8)
            };
        }
    }
}
