/*
 * Runs the game from a terminal. It picks the edition and platform from the arguments, sets up the
 * host with a prefs file per edition, and pumps the engine until loading ends, printing each
 * loader stage along the way. A background thread feeds stdin lines into a queue. The main loop
 * then pumps the engine until a line or the end of input arrives, runs the command against the
 * host, and prints the command and the new screen.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Assets;
using UnityEngine;

namespace Example {
  /// <summary>
  /// Starts the game as Unity would: `[fkrs|advanced|pony] [--platform editor|android|ios]`. Prints the
  /// loader's stages, then the screen; reads `click NAME`, `type NAME TEXT` (the text of the input field of that name), `hold NAME SECONDS` (the pointer held down on it), `tap X Y` (a tap at that screen pixel, origin bottom left), `wait SECONDS` and `quit` from stdin and
  /// prints the screen after each. Logs go to stderr.
  /// </summary>
  public static class Program {
    public static int Main(string[] args) {
      // The first argument that does not start with "--" is the edition. Any word other than
      // "advanced" or "pony" gives PRODUCTION, but the prefs file below is still named after the
      // word as typed.
      var edition = args.FirstOrDefault(a => !a.StartsWith("--")) ?? "fkrs";
      var platformArg = args.SkipWhile(a => a != "--platform").Skip(1).FirstOrDefault() ?? "editor";
      var flavor = edition == "advanced" ? GameFlavor.ADVANCED : edition == "pony" ? GameFlavor.PONY : GameFlavor.PRODUCTION;
      var platform = platformArg == "android" ? RuntimePlatform.Android
        : platformArg == "ios" ? RuntimePlatform.IPhonePlayer : RuntimePlatform.LinuxEditor;
      try {
        Host.setup(flavor, platform, Path.Combine(Directory.GetCurrentDirectory(), $"playerprefs-{edition}.json"));
      } catch (FileNotFoundException e) {
        Console.Error.WriteLine(e.Message);
        return 1;
      }

      // Stdin is read on its own thread so the main loop can keep pumping the engine while it
      // waits. The thread is a background one, so it never keeps the process alive. CompleteAdding
      // at the end of input lets the loop below see IsCompleted and exit.
      var input = new BlockingCollection<string>();
      new Thread(() => {
        string line;
        while ((line = Console.ReadLine()) != null) input.Add(line);
        input.CompleteAdding();
      }) {IsBackground = true}.Start();

      Host.start();
      string last = null;
      Engine.runUntil(() => {
        var status = Host.loaderStatus();
        if (status != null && status != last) Console.WriteLine($"[Loader] {last = status}");
        return !Host.loading && Host.activeScreen != null;
      }, 120);
      Console.Write(Host.screen());

      while (true) {
        string command = null;
        // IsCompleted turns true only once adding has stopped and the queue is empty, so every
        // line read before the end of input is still run. After that, command stays null and the
        // program returns 0.
        Engine.runUntil(() => input.TryTake(out command) || input.IsCompleted, float.MaxValue);
        if (command == null || command.Trim() == "quit") return 0;
        var parts = command.Trim().Split(new[] {' '}, 2);
        if (parts[0] == "click" && parts.Length == 2) {
          if (!Host.click(parts[1])) Console.WriteLine($"Nothing named '{parts[1]}' to click on screen.");
          Engine.runFor(.5f);
        }
        else if (parts[0] == "tap" && parts.Length == 2 && parts[1].Split(' ') is var xy && xy.Length == 2
          && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
          && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y)) {
          Engine.tap(x, y);
          Engine.runFor(.5f);
        }
        else if (parts[0] == "hold" && parts.Length == 2 && parts[1].LastIndexOf(' ') is var space && space > 0
          && float.TryParse(parts[1].Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var held)) {
          // The seconds are cut off at the last space, so a name with spaces still works: "hold
          // big button 2" holds "big button" for 2 seconds.
          if (!Host.hold(parts[1].Substring(0, space), held)) Console.WriteLine($"Nothing named '{parts[1].Substring(0, space)}' to hold on screen.");
        }
        else if (parts[0] == "type" && parts.Length == 2 && parts[1].IndexOf(' ') is var gap && gap > 0) {
          // The name ends at the first space and the rest, spaces included, is the text: "type
          // name hello world" types "hello world" into "name".
          if (!Host.type(parts[1].Substring(0, gap), parts[1].Substring(gap + 1))) Console.WriteLine($"No input field named '{parts[1].Substring(0, gap)}' on screen.");
        }
        else if (parts[0] == "wait" && parts.Length == 2
          && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
          Engine.runFor(seconds);
        else if (parts[0].Length > 0) {
          // Unknown or malformed commands print the help and skip the screen dump. An empty or
          // blank line matches no branch and falls through, so it only reprints the screen.
          Console.WriteLine("Commands: click NAME, type NAME TEXT, hold NAME SECONDS, tap X Y, wait SECONDS, quit");
          continue;
        }
        Console.WriteLine($"> {command.Trim()}");
        Console.Write(Host.screen());
      }
    }
  }
}
