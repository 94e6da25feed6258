using System;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The start: plays Unity's part (scenes, frames, input) and reads one command a line.
	/// </summary>
	public static class Program
	{
		public static void Main()
		{
			Host.Start();
			Console.WriteLine("Ready. Commands: " + Host.Commands);
			string line;
			while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
			{
				string output = Host.Do(line);
				if (output.Length > 0)
				{
					Console.WriteLine(output);
				}
			}
			// The end of input leaves the game as a phone leaves an app: paused, then gone.
			if (!Engine.quitRequested)
			{
				Engine.Pause(true);
			}
		}
	}
}
