// Stand-in for the game's web API (the PHP pages at game-api.example): the seven pages that
// LoginManager and UserAPI post forms to, served by their paths. Accounts are seeded from the users
// file (one "name,password,coins" a line); accounts, coin history and challenges live in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class WebApi
{
    class Account
    {
        public string Password = "";
        public int Coins;
        public List<string> History = new List<string>();
    }

    record Challenge(string Creator, int Players, int Gotis, int Coins);

    static readonly object gate = new object();
    static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
    static readonly List<Challenge> challenges = new List<Challenge>();
    static string requiredVersion = "1.0";

    public static void Map(WebApplication app, string usersFile, string version)
    {
        requiredVersion = version;
        foreach (string line in File.ReadAllLines(usersFile))
        {
            string[] parts = line.Split(',');
            if (parts.Length >= 3)
            {
                accounts[parts[0].Trim()] = new Account { Password = parts[1].Trim(), Coins = int.Parse(parts[2].Trim()) };
            }
        }
        Page(app, "user_login.php", Login);
        Page(app, "user_logout.php", f => "DONE");
        Page(app, "loadcoins.php", LoadCoins);
        Page(app, "changepassword.php", ChangePassword);
        Page(app, "chlist.php", CoinHistory);
        Page(app, "challengesapi.php", CreateChallenge);
        Page(app, "newaddcoins.php", AddCoins);
    }

    // Maps a page to its handler, run under the lock, and prints the request and the answer.
    static void Page(WebApplication app, string page, Func<IFormCollection, string> handler)
    {
        app.MapPost("/" + page, async (HttpRequest request) =>
        {
            IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
            string answer;
            lock (gate)
            {
                answer = handler(form);
            }
            string fields = string.Join(" ", form.Where(f => f.Key != "password" && f.Key != "new").Select(f => f.Key + "=" + f.Value));
            Console.WriteLine(page + " " + fields + " -> " + answer);
            return Results.Text(answer);
        });
    }

    static string Login(IFormCollection f)
    {
        if (f["version"] != requiredVersion)
        {
            return "New Update";
        }
        if (accounts.TryGetValue(f["username"].ToString(), out Account a) && a.Password == f["password"])
        {
            return "Found, " + a.Coins;
        }
        return "Wrong username or password";
    }

    static string LoadCoins(IFormCollection f)
    {
        return accounts.TryGetValue(f["username"].ToString(), out Account a) ? a.Coins.ToString() : "USER NOT FOUND";
    }

    static string ChangePassword(IFormCollection f)
    {
        if (!accounts.TryGetValue(f["username"].ToString(), out Account a))
        {
            return "USER NOT FOUND";
        }
        a.Password = f["new"].ToString();
        return "DONE";
    }

    static string CoinHistory(IFormCollection f)
    {
        if (!accounts.TryGetValue(f["username"].ToString(), out Account a))
        {
            return "USER NOT FOUND";
        }
        return a.History.Count == 0 ? "NO DATA FOUND..!" : string.Join("+", a.History);
    }

    static string CreateChallenge(IFormCollection f)
    {
        if (!accounts.ContainsKey(f["csb"].ToString()))
        {
            return "USER NOT FOUND";
        }
        int.TryParse(f["cp"], out int players);
        int.TryParse(f["cg"], out int gotis);
        int.TryParse(f["cc"], out int coins);
        challenges.Add(new Challenge(f["csb"].ToString(), players, gotis, coins));
        return challenges.Count.ToString();
    }

    // The winner's coins become `coins`; the loser pays the challenge's stake (nothing for an unknown id).
    static string AddCoins(IFormCollection f)
    {
        if (!accounts.TryGetValue(f["username"].ToString(), out Account winner) || !int.TryParse(f["coins"], out int coins))
        {
            return "USER NOT FOUND";
        }
        string date = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
        int.TryParse(f["roomID"], out int id);
        int stake = id >= 1 && id <= challenges.Count ? challenges[id - 1].Coins : 0;
        winner.History.Add("WON," + (coins - winner.Coins) + "," + date);
        winner.Coins = coins;
        if (accounts.TryGetValue(f["ls"].ToString(), out Account loser))
        {
            loser.Coins -= stake;
            loser.History.Add("LOST," + stake + "," + date);
        }
        return "DONE";
    }
}
