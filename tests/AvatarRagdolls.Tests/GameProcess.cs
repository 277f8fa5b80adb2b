/*
 * Plays the real game for a test. MonoGame runs one game per process, so each test starts this
 * assembly again as a child process: its Main creates the game as Program does, adds a GameDriver
 * that plugs in virtual pads (SDL virtual game controllers in the SDL that MonoGame loads) and
 * steps a script frame by frame, and exits non-zero with the failure when the script fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using AvatarRagdollsEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

// The games share one X display, and only the focused window gets input: one game at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AvatarRagdolls.Tests
{
    /// <summary>
    /// Starts scripts in child processes (Play) and runs them inside the child (Main).
    /// A script is a static method of a test class: IEnumerable&lt;object&gt; Name(GameDriver d).
    /// </summary>
    public static class GameProcess
    {
        /// <summary>
        /// Child process entry: args[0] names the script as "Class.Method".
        /// </summary>
        public static int Main(string[] args)
        {
            string[] name = args[0].Split('.');
            MethodInfo method = typeof(GameProcess).Assembly.GetType("AvatarRagdolls.Tests." + name[0])
                .GetMethod(name[1], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

            GameDriver driver;
            using (GameStateManagementGame game = new GameStateManagementGame())
            {
                driver = new GameDriver(game, d => (IEnumerable<object>)method.Invoke(null, new object[] { d }));
                game.Components.Add(driver);
                game.Run();
            }

            if (driver.Failure != null)
            {
                Console.Error.WriteLine(driver.Failure);
                return 1;
            }
            if (!driver.Finished && !driver.ExitExpected)
            {
                Console.Error.WriteLine("The game ended before the script did.");
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Plays a script in a new process with its own local data folder (XDG_DATA_HOME, where
        /// the high scores are kept) and fails the test with the child's output if it fails.
        /// Returns the child's standard output.
        /// </summary>
        public static string Play(string script, string dataFolder = null)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(GameProcess).Assembly.Location + "\" " + script)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["ALSOFT_DRIVERS"] = "null";
            start.Environment["XDG_DATA_HOME"] = dataFolder ?? Directory.CreateTempSubdirectory("ragdolls").FullName;

            using (Process child = Process.Start(start))
            {
                var error = child.StandardError.ReadToEndAsync();
                string output = child.StandardOutput.ReadToEnd();
                if (!child.WaitForExit(300000))
                {
                    child.Kill(true);
                    Assert.Fail(script + " timed out");
                }
                Assert.True(child.ExitCode == 0, script + " failed:\n" + output + error.Result);
                return output;
            }
        }
    }

    /// <summary>
    /// Game component that steps a script once per update, after every other component. The
    /// script yields an int (updates to wait), null (one update) or a nested script.
    /// </summary>
    public sealed class GameDriver : GameComponent
    {
        readonly Func<GameDriver, IEnumerable<object>> script;
        readonly Stack<IEnumerator<object>> steps = new Stack<IEnumerator<object>>();
        int wait = 5;

        public Exception Failure;
        public bool Finished;

        /// <summary>Set by a script whose last step ends the game.</summary>
        public bool ExitExpected;

        /// <summary>Virtual pads by player index; pad One is attached at the start.</summary>
        public readonly VirtualPad[] Pads = new VirtualPad[4];

        public GameDriver(Game game, Func<GameDriver, IEnumerable<object>> script)
            : base(game)
        {
            this.script = script;
            UpdateOrder = int.MaxValue;
        }

        public ScreenManager ScreenManager
        {
            get { return Game.Components.OfType<ScreenManager>().First(); }
        }

        public GameScreen[] Screens
        {
            get { return ScreenManager.GetScreens(); }
        }

        /// <summary>The topmost screen of type T, or null.</summary>
        public T Screen<T>() where T : GameScreen
        {
            return Screens.OfType<T>().LastOrDefault();
        }

        public override void Update(GameTime gameTime)
        {
            if (Pads[0] == null)
                Pads[0] = VirtualPad.Attach();
            // Input reaches the screens only while the window has the focus.
            if (!Game.IsActive)
                return;
            if (wait > 0)
            {
                wait--;
                return;
            }
            try
            {
                if (steps.Count == 0 && !Finished)
                    steps.Push(script(this).GetEnumerator());
                while (steps.Count > 0)
                {
                    IEnumerator<object> top = steps.Peek();
                    if (!top.MoveNext())
                    {
                        steps.Pop();
                        continue;
                    }
                    if (top.Current is IEnumerable<object> nested)
                    {
                        steps.Push(nested.GetEnumerator());
                        continue;
                    }
                    wait = top.Current is int frames ? frames - 1 : 0;
                    return;
                }
                Finished = true;
                Game.Exit();
            }
            catch (Exception e)
            {
                Failure = e is TargetInvocationException ? e.InnerException : e;
                Game.Exit();
            }
        }

        /// <summary>Waits until the condition holds, failing after the given number of updates.</summary>
        public IEnumerable<object> Until(Func<bool> condition, string what, int updates = 600)
        {
            for (int i = 0; !condition(); i++)
            {
                if (i >= updates)
                    throw new TimeoutException("Timed out waiting for " + what + "; screens: " +
                                               string.Join(", ", Screens.Select(s => s.GetType().Name + " " + s.ScreenState)));
                yield return 1;
            }
        }

        /// <summary>Moves down a menu from its first entry to the given one and chooses it with A.</summary>
        public IEnumerable<object> Choose(int entry)
        {
            for (int i = 0; i < entry; i++)
                yield return Tap(Buttons.DPadDown);
            yield return Tap(Buttons.A);
        }

        /// <summary>
        /// From the main menu through the lobby into a game controlled by player One, its crates
        /// laid out by a random generator of the given seed.
        /// </summary>
        public IEnumerable<object> StartGame(int seed = 2, IEnumerable<object> inLobby = null)
        {
            yield return Choose(0);
            yield return Until(() => Screen<LobbyScreen>() != null, "the lobby");
            yield return inLobby ?? new object[0];
            yield return Tap(Buttons.Start);
            GameplayScreen game = Field<GameScreen[]>(Screen<LoadingScreen>(), "screensToLoad").OfType<GameplayScreen>().Single();
            SetField(game, "random", new Random(seed));
            yield return Until(() => Screens.Last() is GameplayScreen { ScreenState: ScreenState.Active }, "the game", 1200);
        }

        /// <summary>Reads a field (of any access) of an object or of its base classes.</summary>
        public static T Field<T>(object target, string name)
        {
            return (T)FieldOf(target, name).GetValue(target);
        }

        /// <summary>Sets a field (of any access) of an object or of its base classes.</summary>
        public static void SetField(object target, string name, object value)
        {
            FieldOf(target, name).SetValue(target, value);
        }

        static FieldInfo FieldOf(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// Presses and releases a button of a pad, each held until the game reads it (a slow
        /// game runs several updates on one reading of the pads).
        /// </summary>
        public IEnumerable<object> Tap(Buttons button, int pad = 0)
        {
            Pads[pad].Set(button, true);
            yield return Until(() => GamePad.GetState((PlayerIndex)pad).IsButtonDown(button), button + " down", 60);
            Pads[pad].Set(button, false);
            yield return Until(() => GamePad.GetState((PlayerIndex)pad).IsButtonUp(button), button + " up", 60);
        }
    }

    /// <summary>
    /// An SDL virtual game controller; MonoGame's GamePad sees it as an Xbox pad.
    /// </summary>
    public sealed class VirtualPad
    {
        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(Sdl)] static extern void SDL_JoystickClose(IntPtr joystick);
        [DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickInstanceID(IntPtr joystick);
        [DllImport(Sdl)] static extern int SDL_NumJoysticks();
        [DllImport(Sdl)] static extern int SDL_JoystickGetDeviceInstanceID(int deviceIndex);

        static readonly Buttons[] ButtonOrder =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight,
        };

        IntPtr joystick;

        /// <summary>Plugs in a pad; it takes the next free PlayerIndex from the next update.</summary>
        public static VirtualPad Attach()
        {
            VirtualPad pad = new VirtualPad();
            pad.joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            pad.Trigger(false, 0);
            pad.Trigger(true, 0);
            return pad;
        }

        public void Set(Buttons button, bool down)
        {
            SDL_JoystickSetVirtualButton(joystick, Array.IndexOf(ButtonOrder, button), (byte)(down ? 1 : 0));
        }

        /// <summary>Sets a stick (y up, as GamePadState reads it).</summary>
        public void Stick(bool right, Vector2 value)
        {
            SDL_JoystickSetVirtualAxis(joystick, right ? 2 : 0, (short)(value.X * 32767));
            SDL_JoystickSetVirtualAxis(joystick, right ? 3 : 1, (short)(-value.Y * 32767));
        }

        public void Trigger(bool right, float value)
        {
            SDL_JoystickSetVirtualAxis(joystick, right ? 5 : 4, (short)(-32768 + value * 65535));
        }

        /// <summary>Unplugs the pad; GamePad reads it disconnected from the next update.</summary>
        public void Detach()
        {
            int id = SDL_JoystickInstanceID(joystick);
            SDL_JoystickClose(joystick);
            for (int i = 0; i < SDL_NumJoysticks(); i++)
                if (SDL_JoystickGetDeviceInstanceID(i) == id)
                    SDL_JoystickDetachVirtual(i);
        }
    }
}
