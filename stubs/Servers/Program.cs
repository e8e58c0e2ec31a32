// Stand-in for the game's hosts: the Photon cloud (a plain room server over TCP, RoomServer.cs)
// and the web API at game-api.example (the PHP pages, WebApi.cs), in one program on this machine.
// Options: --api-port (8080), --photon-port (5055), --version (the game version it requires, 1.0),
// --users (the accounts file, users.txt beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging;

var options = new Dictionary<string, string> { ["--api-port"] = "8080", ["--photon-port"] = "5055", ["--version"] = "1.0",
    ["--users"] = Path.Combine(AppContext.BaseDirectory, "users.txt") };
for (int i = 0; i + 1 < args.Length; i += 2) options[args[i]] = args[i + 1];

RoomServer.Start(int.Parse(options["--photon-port"]));
var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
var app = builder.Build();
app.Urls.Add("http://127.0.0.1:" + options["--api-port"]);
WebApi.Map(app, options["--users"], options["--version"]);
Console.WriteLine("web API on 127.0.0.1:" + options["--api-port"] + ", room server on port " + options["--photon-port"]);
app.Run();
