/*
 * Stand-in for the native synthesizer host, which loads the editor, describes its parameters,
 * drives it through the COM root and answers its calls. It takes one command a line on standard
 * input and answers each with one line: list, get <name|id>, set <name|id> <value>, save <file>,
 * load <file>, exposure, quit.
 */
using System.Globalization;
using SynthHostStandIn;

var root = StandInHost.Start(new PrintingHostHandler(Console.Out), out var infos);

var inv = CultureInfo.InvariantCulture;
int? FindId(string key) =>
    infos.FirstOrDefault(i => i.ParameterName == key || i.ParameterId.ToString(inv) == key)?.ParameterId;
string Show(int id) => $"{ParameterTable.NameOf(id)} = {root.GetParameter(id).ToString(inv)}";

string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    if (words[0] == "quit") break;
    try
    {
        int? id = words.Length > 1 ? FindId(words[1]) : null;
        switch (words[0])
        {
            case "list":
                foreach (var info in infos)
                    Console.WriteLine($"{info.ParameterId} {info.ParameterName} {root.GetParameter(info.ParameterId).ToString(inv)}");
                break;
            case "get" when id != null:
                Console.WriteLine(Show(id.Value));
                break;
            case "set" when id != null && words.Length > 2 && double.TryParse(words[2], NumberStyles.Float, inv, out var value):
                root.SetParameter(id.Value, value);
                Console.WriteLine(Show(id.Value));
                break;
            case "get" or "set":
                Console.WriteLine($"error: no parameter or value in '{line}'");
                break;
            case "save" when words.Length > 1:
                var buffer = StandInHost.SaveState(root);
                File.WriteAllBytes(words[1], buffer);
                Console.WriteLine($"saved {buffer.Length} bytes");
                break;
            case "load" when words.Length > 1:
                var bytes = File.ReadAllBytes(words[1]);
                StandInHost.LoadState(root, bytes);
                Console.WriteLine($"loaded {bytes.Length} bytes");
                break;
            case "exposure":
                Console.WriteLine($"exposure = {root.PreInitialize_GetParameterExposureOption()}");
                break;
            default:
                Console.WriteLine($"error: unknown command '{line}'");
                break;
        }
    }
    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
    {
        Console.WriteLine($"error: {ex.Message}");
    }
}

root.EndSession();
root.Terminate();
Console.WriteLine("bye");
