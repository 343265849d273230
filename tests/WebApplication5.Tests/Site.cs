/*
 * Gives each test a browser-like visitor: every Site has its own HttpClient and cookie container,
 * so the session cookie carries over between its calls, and two Site objects act as two separate
 * visitors. Get and Post block on the async calls with .Result and return the body as text. Json
 * parses the body as a JSON array. Upload and NewUser are built from these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json;

namespace WebApplication5.Tests
{
    // A browser-like client of the site that test.sh started at SITE_URL, keeping its cookies.
    public class Site
    {
        public readonly HttpClient Http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
        {
            // Falls back to a local address when SITE_URL is not set.
            BaseAddress = new Uri(Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080")
        };

        /// <summary>
        /// "u" plus the first 10 hex digits of a new GUID, so every name is 11 characters and, in
        /// practice, new.
        /// </summary>
        public static string NewName() => "u" + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// GetStringAsync throws HttpRequestException on a failing status.
        /// </summary>
        public string Get(string path) => Http.GetStringAsync(path).Result;

        public string Post(string path, params string[] fields)
        {
            var form = new List<KeyValuePair<string, string>>();
            // fields alternate name and value: Post(path, "us", n, "pass", p) sends us=n&pass=p.
            for (int i = 0; i < fields.Length; i += 2) form.Add(new(fields[i], fields[i + 1]));
            var response = Http.PostAsync(path, new FormUrlEncodedContent(form)).Result;
            // A failing status throws HttpRequestException instead of returning the body.
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result;
        }

        public static readonly byte[] Image = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        // Posts Image with the caption through the layout's upload form; returns the post as getFresh lists it.
        public JsonElement Upload(string caption)
        {
            var form = new MultipartFormDataContent();
            form.Add(new StringContent(caption), "caption");
            form.Add(new ByteArrayContent(Image), "uploadImage", "pic.png");
            Http.PostAsync("/Default1/fun_uploadImage", form).Result.EnsureSuccessStatusCode();
            // Single throws unless exactly one post has this caption, so callers make captions
            // unique by adding the user's name.
            return Fresh().Single(p => p.GetProperty("caption").GetString() == caption);
        }

        public JsonElement[] Json(string path) => JsonDocument.Parse(Get(path)).RootElement.EnumerateArray().ToArray();

        public JsonElement[] Fresh() => Json("/Default1/getFresh?pageIndex=0&pageSize=100000");

        // Signs a new user up (password "pw", full name "First <name>") and logs them in.
        public static Site NewUser(out string name)
        {
            var site = new Site();
            name = NewName();
            site.Post("/Default1/signUp", "fname", "First", "lname", name, "email", name + "@mail.example", "password", "pw", "username", name);
            Assert.Equal("1", site.Post("/Default1/login", "us", name, "pass", "pw"));
            return site;
        }
    }
}
