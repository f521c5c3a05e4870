using System; using System.Diagnostics; using System.IO; using System.Linq; using MinecraftFoods; using UnityEngine;

// The plug-in keeps static state: the example's start loads it once for all tests.
public sealed class Game {
  public Game() => Program.Start();
  /// <summary>
  /// Throws unless exactly one registered item has this id.
  /// </summary>
  public static Item Prefab(string id) => Plugin.Registered.Single(x => x.GetComponent<FoodMarker>().foodId == id);
  public static Item Spawn(string id) {
    var item = UnityEngine.Object.Instantiate(Prefab(id));
    // The clone is activated so its components take part in frames.
    item.gameObject.SetActive(true); return item;
  }
  public static Character Player(float x = 0) { var c = new GameObject("Player").AddComponent<Character>(); c.transform.position = new Vector3(x, 0, 0); return c; }
  /// <summary>
  /// Runs at least the given game time in .05 s frames. For example, .35 runs about 7 frames.
  /// </summary>
  public static void Frames(float seconds) { for (float t = 0; t < seconds; t += .05f) PlayerLoop.Frame(.05f); }
  public static string Capture(Action action) {
    var output = new StringWriter(); var standard = Console.Out; Console.SetOut(output);
    // Restores the console even if the action throws.
    try { action(); } finally { Console.SetOut(standard); }
    return output.ToString();
  }
  // A copy of the test's output folder, from which the example can run with its own files.
  public static string CopyOfOutput() {
    string folder = Directory.CreateTempSubdirectory().FullName;
    foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories)) {
      // Keeps each file's relative subfolder. The target folder is new, so File.Copy never meets
      // an existing file.
      string to = Path.Combine(folder, Path.GetRelativePath(AppContext.BaseDirectory, file)); Directory.CreateDirectory(Path.GetDirectoryName(to)); File.Copy(file, to);
    }
    return folder;
  }
  // Runs the example from a folder as its own process.
  public static (int code, string output) Run(string folder, params string[] args) {
    var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
    // ArgumentList passes each argument whole, so paths with spaces are not split.
    foreach (var arg in new[] { "exec", "--runtimeconfig", Path.Combine(AppContext.BaseDirectory, "tests.runtimeconfig.json"), Path.Combine(folder, "example.dll") }.Concat(args)) start.ArgumentList.Add(arg);
    // All output is read before waiting, so a full pipe cannot stall the child process.
    using var process = Process.Start(start); string output = process.StandardOutput.ReadToEnd(); process.WaitForExit();
    return (process.ExitCode, output);
  }
}
[CollectionDefinition("game")] public sealed class GameCollection : ICollectionFixture<Game> { }
