// Stands in for the phone: starts the app as Android would, then reads the user's commands until quit.
var phone = new Phone(Environment.GetEnvironmentVariable("PHONE_STORAGE") ?? Path.Combine(Path.GetTempPath(), "briribex-phone"));
phone.Start();
phone.IssueToken();
Console.Write(phone.Screen());
while (true)
{
    Console.Write("> ");
    var line = Console.ReadLine();
    if (line == null || line == "quit")
        break;
    var words = line.Split(' ', 3);
    try
    {
        switch (words[0])
        {
            case "type": phone.Type(words[1], words.Length > 2 ? words[2] : ""); break;
            case "tap": phone.Tap(line.Substring(4)); break;
            case "push": phone.Push(line.Split(' ').Skip(1).Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => (object)p.Last())); break;
            case "open": phone.Open(); break;
            case "pause": phone.Pause(); break;
            case "resume": phone.Resume(); break;
            default: Console.WriteLine("commands: type NAME TEXT, tap TEXT, push key=value ..., open, pause, resume, quit"); break;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e);
    }
    Console.Write(phone.Screen());
}
