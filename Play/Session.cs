// A player's session: the commands of the start program, played on the running scene, and the
// screen as the player would see it.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Obnerix;
using Opencoding.CommandHandlerSystem;
using UnityEngine;

namespace Play
{
    public class Session
    {
        /// <summary>
        /// The command list printed back to the player when a line starts with an unknown word.
        /// </summary>
        public const string Commands = "wait S, tap NAME, buttons, swipe left|right|down, key NAME, type NAME TEXT, scroll N, console LINE, background, foreground, screen, quit";

        /// <summary>
        /// Starts the scene with the given options, so every later command acts on that running
        /// scene.
        /// </summary>
        public Session(PlayOptions options)
        {
            Scene.Start(options);
        }

        /// <summary>
        /// Runs one command line; false once the player quits.
        /// </summary>
        public bool Execute(string line)
        {
            // Splits into at most three pieces. The third piece keeps the rest of the line with
            // its spaces, so "type Name hello there" gives the name "Name" and the text "hello
            // there".
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            // Everything after the command word, trimmed. For example, "console give coins 5"
            // gives "give coins 5".
            string argument = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
            switch (words[0])
            {
                case "wait":
                    // The invariant culture reads "0.5" the same on every machine. Text that is
                    // not a number throws instead of waiting.
                    Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    Tap(argument);
                    break;
                case "buttons":
                    Buttons();
                    break;
                case "swipe":
                    Swipe(argument);
                    break;
                case "key":
                    // The key name is matched without regard to case, so "key escape" presses
                    // KeyCode.Escape. A name that is no key throws.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), argument, true));
                    Engine.Step();
                    break;
                case "type":
                    // The text may be left out, and the field then gets an empty value.
                    Type(words[1], words.Length > 2 ? words[2] : "");
                    break;
                case "scroll":
                    Scroll(int.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "console":
                    // The step after the command lets the scene show its effect before the next
                    // line.
                    CommandHandlers.Execute(argument);
                    Engine.Step();
                    break;
                case "background":
                    // Going to the background only pauses the scene and runs no frame. Coming back
                    // to the foreground also steps once.
                    Engine.ApplicationPause(true);
                    break;
                case "foreground":
                    Engine.ApplicationPause(false);
                    Engine.Step();
                    break;
                case "screen":
                    Screen();
                    break;
                case "quit":
                    Engine.Quit();
                    return false;
                default:
                    Console.WriteLine("unknown command '{0}'; commands: {1}", words[0], Commands);
                    break;
            }
            return true;
        }

        static GameObject Find<T>(string name) where T : Component
        {
            // Only objects that carry a T count. Active ones sort before inactive ones, and the
            // stable sort keeps scene order among equals, so a hidden copy is returned only when
            // no active one has the name.
            return Engine.Objects.Where(go => go.name == name && go.GetComponent<T>() != null).OrderBy(go => go.activeInHierarchy ? 0 : 1).FirstOrDefault();
        }

        /// <summary>
        /// The player taps the button: NGUI sends it OnClick.
        /// </summary>
        static void Tap(string name)
        {
            GameObject button = Find<UIButton>(name);
            // A button that is inactive or fully faded out counts as absent, the same test Buttons
            // uses to mark "(hidden)".
            if (button == null || !button.activeInHierarchy || Visibility(button.transform) <= 0f)
            {
                Console.WriteLine("no button '{0}' on the screen", name);
                return;
            }
            // SendMessage reaches every component on the button's object that has OnClick, not
            // only the UIButton.
            button.SendMessage("OnClick");
            Engine.Step();
        }

        /// <summary>
        /// How visible the object is: the final alpha of the nearest widget or panel on it or
        /// above it.
        /// </summary>
        static float Visibility(Transform t)
        {
            // Walks up from the object itself. The first UIRect found decides, and an object with
            // no UIRect anywhere above it counts as fully visible (1).
            for (; t != null; t = t.parent)
            {
                UIRect rect = t.GetComponent<UIRect>();
                if (rect != null)
                {
                    return rect.finalAlpha;
                }
            }
            return 1f;
        }

        static void Buttons()
        {
            // Lists every button in the scene, including hidden ones. Each entry shows the target
            // type and method of each of its click handlers.
            foreach (UIButton button in Engine.Objects.SelectMany(go => go.GetComponents<UIButton>()))
            {
                string handlers = string.Join(", ", button.onClick.Select(d => d.target.GetType().Name + "." + d.methodName));
                Console.WriteLine("{0}: {1}{2}", button.name, handlers, button.gameObject.activeInHierarchy && Visibility(button.transform) > 0f ? "" : " (hidden)");
            }
        }

        /// <summary>
        /// A finger moves over the screen's middle for a few frames: 1.5 swipe deltas left, right
        /// or down.
        /// </summary>
        static void Swipe(string direction)
        {
            // Screen y grows upward, so "down" moves toward negative y. Any other word leaves the
            // zero vector and is rejected.
            Vector3 move = direction == "left" ? new Vector3(-1f, 0f, 0f) : direction == "right" ? new Vector3(1f, 0f, 0f) : direction == "down" ? new Vector3(0f, -1f, 0f) : Vector3.zero;
            if (move == Vector3.zero)
            {
                Console.WriteLine("swipe left, right or down");
                return;
            }
            Vector3 start = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0f);
            // Five pressed positions, i from 0 to 4. With a swipe delta of 100, the finger stands
            // at 0, 37.5, 75, 112.5 and 150 pixels from the middle, one frame each.
            for (int i = 0; i <= 4; i++)
            {
                Input.SetMouse(true, start + move * (Scene.SwipeDelta * 1.5f * i / 4f));
                Engine.Step();
            }
            // The release frame is at the full 1.5 deltas, the last pressed position.
            Input.SetMouse(false, start + move * (Scene.SwipeDelta * 1.5f));
            Engine.Step();
        }

        static void Type(string name, string text)
        {
            GameObject field = Find<UIInput>(name);
            if (field == null || !field.activeInHierarchy)
            {
                Console.WriteLine("no input field '{0}' on the screen", name);
                return;
            }
            UIInput input = field.GetComponent<UIInput>();
            // Submit runs after the value is set, so the field's submit handling sees the new
            // text.
            input.value = text;
            input.Submit();
            Engine.Step();
        }

        /// <summary>
        /// The player drags the skin list until skin N stands in the centre.
        /// </summary>
        static void Scroll(int skin)
        {
            // The first object in the scene that has a UICenterOnChild is taken to be the skin
            // list.
            UICenterOnChild list = Engine.Objects.Select(go => go.GetComponent<UICenterOnChild>()).FirstOrDefault(c => c != null);
            Transform target = null;
            for (int i = 0; list != null && i < list.transform.childCount; i++)
            {
                // Children are matched by two-digit names, so skin 3 looks for "03" and skin 12
                // for "12". If several match, the last one wins.
                if (list.transform.GetChild(i).name == skin.ToString("00"))
                {
                    target = list.transform.GetChild(i);
                }
            }
            if (target == null)
            {
                Console.WriteLine("no skin {0} in the list", skin);
                return;
            }
            list.CenterOn(target);
            Engine.Step();
        }

        #region Screen
        static void Screen()
        {
            WorldManager world = WorldManager.Instance;
            Console.WriteLine("--- screen at {0:F2} s ---", Time.time);
            // The fall delay is read from the private field _currentSpeed. Night mode adds the GUI
            // camera background and the board sprite colour as hex.
            Console.WriteLine("state {0} | clip {1} | score {2} | best {3} | coins {4} | sound {5} | night {6} | fall delay {7:F2} s | skin {8}",
                GameController.Instance.GameState,
                Find<GUIAnimator>("UI").GetComponent<Animation>().lastPlayed,
                GUIController.Instance.Score,
                SavingData.GetData("BestScore"),
                SavingData.GetData("Coins"),
                SoundController.Instance.SoundEnabled ? "on" : "off",
                GUIController.Instance.NightMode == 0 ? "off" : string.Format("on (background {0}, board {1})", Hex(Find<Camera>("GUICamera").GetComponent<Camera>().backgroundColor), Hex(Find<UISprite>("BoardSprite").GetComponent<UISprite>().color)),
                Private<float>(world, "_currentSpeed"),
                world.MainBlock._sprite.mainTexture?.name ?? "-");
            Board(world);
            Transform coin = Coin.Instance.transform;
            if (Coin.Instance.IsShown)
            {
                // Row and column divide the local position by 200, the cell size Board also uses.
                // A coin at (400, 1000) is at row 5, column 2.
                Console.WriteLine("coin at row {0}, column {1}", Math.Round(coin.localPosition.y / 200f), Math.Round(coin.localPosition.x / 200f));
            }
            Transform checks = Find<UIWidget>("Check1")?.transform.parent;
            // The tutorial checks are the siblings of Check1. They are listed only while the first
            // of them is not fully transparent.
            if (checks != null && checks.GetChild(0).GetComponent<UIWidget>().finalAlpha > 0f)
            {
                Color done = ColorManager.Instance._TutorialColors[1];
                // A check counts as done when its colour equals the second tutorial colour
                // exactly.
                Console.WriteLine("tutorial checks: {0}", string.Join(" ", Enumerable.Range(0, checks.childCount).Select(i => checks.GetChild(i).GetComponent<UIWidget>().color == done ? "done" : "-")));
            }
            UICenterOnChild shop = Engine.Objects.Select(go => go.GetComponent<UICenterOnChild>()).First(c => c != null);
            if (Visibility(shop.transform) > 0f && shop.centeredObject != null)
            {
                // A centred skin whose second child is active is shown as locked.
                Console.WriteLine("shop: skin {0} in the centre, {1}", shop.centeredObject.name, shop.centeredObject.transform.GetChild(1).gameObject.activeSelf ? "locked" : "open");
            }
            // Slots are the objects named Slot0, Slot1 and Slot2. Each shows the name of its first
            // child, or "empty".
            Console.WriteLine("slots: {0}", string.Join(", ", Enumerable.Range(0, 3).Select(i => Engine.Objects.First(go => go.name == "Slot" + i).transform).Select(s => s.childCount > 0 ? s.GetChild(0).name : "empty")));
            foreach (UILabel label in Engine.Objects.SelectMany(go => go.GetComponents<UILabel>()))
            {
                // Labels under a UITexture are the block numbers, which Board prints itself. Those
                // further than 5000 units sideways are parked off the screen.
                bool onBlock = label.transform.parent != null && label.transform.parent.GetComponent<UITexture>() != null;
                bool offScreen = Math.Abs(label.transform.position.x) > 5000f;
                // An input field shows its value in place of its label text.
                string text = label.GetComponent<UIInput>()?.value ?? label.text;
                if (!onBlock && !offScreen && label.gameObject.activeInHierarchy && label.finalAlpha > 0.01f && !string.IsNullOrEmpty(text))
                {
                    // The font is named only when it differs from the scene's main font.
                    string font = label.bitmapFont != null && label.bitmapFont.name != Scene.MainFontName ? " [" + label.bitmapFont.name + "]" : "";
                    Console.WriteLine("  {0}: \"{1}\"{2}", label.name, text.Replace("\n", "\\n"), font);
                }
            }
            foreach (UIWidget widget in Engine.Objects.SelectMany(go => go.GetComponents<UIWidget>()))
            {
                // Only widgets pushed off their anchors by a nonzero absolute offset are listed.
                // The format gives the sign, so 12 shows as "+12" and -8 as "-8".
                if (widget.leftAnchor.absolute != 0 || widget.rightAnchor.absolute != 0)
                {
                    Console.WriteLine("anchored: {0} left {1:+0;-0;0} px, right {2:+0;-0;0} px", widget.name, widget.leftAnchor.absolute, widget.rightAnchor.absolute);
                }
            }
            // A panel counts as shown when it is active and its alpha is above 0.01, the same
            // threshold used for labels.
            Console.WriteLine("panels: {0}", string.Join(", ", Engine.Objects.SelectMany(go => go.GetComponents<UIPanel>()).Where(p => p.gameObject.activeInHierarchy && p.finalAlpha > 0.01f).Select(p => p.name)));
        }

        /// <summary>
        /// Row 6 at the top; each cell the number it shows, the falling block in brackets.
        /// </summary>
        static void Board(WorldManager world)
        {
            // The board array is read from a private field. A null array means the world has not
            // built it yet.
            WorldManager.Block[,] blocks = Private<WorldManager.Block[,]>(world, "_blocks");
            if (blocks == null)
            {
                Console.WriteLine("board: not built yet");
                return;
            }
            WorldManager.Block main = world.MainBlock;
            Vector3 position = main._transform.localPosition;
            // The main block counts as falling only while it is on the screen (x below 5000) and
            // not scaled to zero height.
            bool falling = position.x < 5000f && main._transform.localScale.y > 0f;
            // The small tolerance keeps a block resting at y 399.99 in row 2 instead of flooring
            // it to row 1.
            int mainRow = (int)Math.Floor(position.y / 200f + 0.01f);
            int mainColumn = (int)Math.Round(position.x / 200f);
            // Rows are printed from the highest index down, so the top of the board comes first.
            for (int row = blocks.GetLength(0) - 1; row >= 0; row--)
            {
                string cells = "";
                for (int column = 0; column < blocks.GetLength(1); column++)
                {
                    WorldManager.Block block = blocks[row, column];
                    // A cell shows its number only while its sprite is visible and its label has
                    // text. Otherwise it shows "." for empty.
                    string shown = block._sprite.alpha > 0f && !string.IsNullOrEmpty(block._label.text) ? block._label.text : ".";
                    if (falling && row == mainRow && column == mainColumn)
                    {
                        shown = "[" + main._label.text + "]";
                    }
                    // Each cell is padded to seven characters so the columns line up.
                    cells += shown.PadLeft(7);
                }
                Console.WriteLine("row {0}:{1}", row, cells);
            }
            Transform next = Engine.Objects.First(go => go.name == "NextBlock").transform;
            // The next block is shown only while its parent is scaled above half size and it is
            // visible. The number comes from the label on its second child.
            Console.WriteLine("next: {0}", next.parent.localScale.x > 0.5f && Visibility(next) > 0f ? next.GetChild(1).GetComponent<UILabel>().text : "-");
        }

        static T Private<T>(object target, string field)
        {
            // Looks up a non-public instance field on the object's runtime type and casts its
            // value to T.
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        static string Hex(Color c)
        {
            // Each channel from 0 to 1 is scaled to 0–255 and rounded. White gives "#FFFFFF", and
            // 0.5 gives 127.5, which rounds to 128 (80 in hex).
            return string.Format("#{0:X2}{1:X2}{2:X2}", (int)Math.Round(c.r * 255), (int)Math.Round(c.g * 255), (int)Math.Round(c.b * 255));
        }
        #endregion
    }
}
