// Stand-in for the VPN service's login API, which can't be had here (a sign-in service is not rebuilt).
// GET /login?...&user=U&pass=P answers the server list in servers.txt, one "host[:port]|name" a line;
// an empty user or password gets one line, which SSLSpeedy counts as a failed login.
var app = WebApplication.Create(args);
var servers = Path.Combine(AppContext.BaseDirectory, "servers.txt");

app.MapGet("/login", (string? user, string? pass) =>
    string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pass) ? "login refused" : File.ReadAllText(servers));

app.Run();
