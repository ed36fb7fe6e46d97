// The start: builds the scene and plays it on typed input, one line at a time, "N" or
// "N, name, name=value, ...", until Quit or the end of the input. An optional argument seeds the
// city for a repeatable run.
using System;
using UnityEngine;

public static class Program {
	public static void Main(string[] args) {
		if (args.Length > 0)
			UnityEngine.Random.seed = int.Parse(args[0]);
		Scene scene = new Scene();
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null)
			if (line.Trim().Length > 0)
				Console.Write(scene.Play(line));
	}
}
