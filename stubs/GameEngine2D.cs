// A plain stand-in for the PSM runtime and SDK: Sce.PlayStation.HighLevel.GameEngine2D. The scene graph,
// scheduler and actions work; the renderer writes the texts of the visible labels instead of drawing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
    public class Director
    {
        private const float FrameTime = 1f / 60f;

        private string renderedLine = "";

        public static Director Instance { get; private set; }
        public GraphicsContextAlpha GL { get; private set; }

        /// <summary>
        /// Both capacities are ignored here, unlike GameEngine2D, which sizes its sprite and
        /// draw-helper buffers from them.
        /// </summary>
        public static void Initialize(uint sprites_capacity, uint draw_helpers_capacity, GraphicsContext context)
        {
            Instance = new Director { GL = new GraphicsContextAlpha(context) };
            Scheduler.Instance = new Scheduler();
        }

        // enters the scene; unless manual_loop, runs frames at 60 a second until Escape or the end of input
        public void RunWithScene(Scene scene, bool manual_loop)
        {
            scene.OnEnter();
            if (manual_loop)
            {
                return;
            }
            Stopwatch clock = Stopwatch.StartNew();
            for (long frame = 1; GamePad.PollKeyboard(); frame++)
            {
                Update();
                Render(scene);
                int wait = (int)(frame * 1000 / 60 - clock.ElapsedMilliseconds);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }
            scene.OnExit();
        }

        // one frame: the scheduled updates, then the running actions
        public void Update()
        {
            Scheduler.Instance.Update(FrameTime);
        }

        private void Render(Scene scene)
        {
            List<string> texts = new List<string>();
            CollectVisibleTexts(scene, texts);
            string line = string.Join(" | ", texts);
            if (line != renderedLine)
            {
                Console.WriteLine(line);
                renderedLine = line;
            }
        }

        private static void CollectVisibleTexts(Node node, List<string> texts)
        {
            if (!node.Visible)
            {
                return;
            }
            if (node is Label label)
            {
                texts.Add(label.Text);
            }
            foreach (Node child in node.Children)
            {
                CollectVisibleTexts(child, texts);
            }
        }
    }

    public class Scheduler
    {
        private readonly List<Node> targets = new List<Node>();
        private readonly List<ActionBase> actions = new List<ActionBase>();

        public static Scheduler Instance { get; internal set; } = new Scheduler();

        /// <summary>
        /// priority and pause are ignored in this stub: targets update in the order they were
        /// added, unlike GameEngine2D, which orders the updates by priority.
        /// </summary>
        public void ScheduleUpdateForTarget(Node target, int priority, bool pause)
        {
            if (!targets.Contains(target))
            {
                targets.Add(target);
            }
        }

        internal void AddAction(ActionBase action)
        {
            actions.Add(action);
        }

        // takes the node off the updates and stops its actions
        internal void Unschedule(Node target)
        {
            targets.Remove(target);
            foreach (ActionBase action in actions)
            {
                if (action.Target == target)
                {
                    action.Stop();
                }
            }
        }

        // goes over copies: updates add and remove targets
        internal void Update(float dt)
        {
            foreach (Node target in targets.ToArray())
            {
                target.Update(dt);
            }
            foreach (ActionBase action in actions.ToArray())
            {
                if (action.IsRunning)
                {
                    action.Update(dt);
                }
            }
            actions.RemoveAll(action => !action.IsRunning);
        }
    }

    public abstract class ActionBase
    {
        public Node Target { get; internal set; }
        public bool IsRunning { get; private set; }

        public virtual void Run()
        {
            IsRunning = true;
        }

        public virtual void Stop()
        {
            IsRunning = false;
        }

        public virtual void Update(float dt)
        {
        }
    }

    public class Node
    {
        public Vector2 Position { get; set; }
        public Vector2 Pivot { get; set; }
        public bool Visible { get; set; } = true;
        public List<Node> Children { get; } = new List<Node>();

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public virtual void Update(float dt)
        {
        }

        public void AddChild(Node child)
        {
            Children.Add(child);
        }

        public void RemoveChild(Node child, bool do_cleanup)
        {
            Children.Remove(child);
            if (do_cleanup)
            {
                child.Cleanup();
            }
        }

        // takes the node and its children off the scheduler and stops their actions
        public void Cleanup()
        {
            Scheduler.Instance.Unschedule(this);
            foreach (Node child in Children)
            {
                child.Cleanup();
            }
        }

        public void RunAction(ActionBase action)
        {
            action.Target = this;
            Scheduler.Instance.AddAction(action);
            action.Run();
        }
    }

    public class Camera2D
    {
        /// <summary>
        /// Empty in this stub, so no view is set; GameEngine2D sets the camera to show the given
        /// width around the given center.
        /// </summary>
        public void SetViewFromWidthAndCenter(float width, Vector2 center)
        {
        }
    }

    public class Scene : Node
    {
        public Camera2D Camera2D { get; } = new Camera2D();
    }

    public class TextureInfo : IDisposable
    {
        public Vector2 TextureSizef { get; }

        public TextureInfo(string filename) : this(new Texture2D(filename, false))
        {
        }

        public TextureInfo(Texture2D texture)
        {
            TextureSizef = new Vector2(texture.Width, texture.Height);
        }

        /// <summary>
        /// num_tiles and source_area are ignored, so the texture is not split into tiles as
        /// GameEngine2D does.
        /// </summary>
        public TextureInfo(Texture2D texture, Vector2i num_tiles, TRS source_area) : this(texture)
        {
        }

        public void Dispose()
        {
        }
    }

    public class SpriteUV : Node
    {
        public TextureInfo TextureInfo;
        public TRS UV = TRS.Quad0_1;
        public TRS Quad = TRS.Quad0_1;

        public SpriteUV()
        {
        }

        public SpriteUV(TextureInfo texture_info)
        {
            TextureInfo = texture_info;
        }

        public void CenterSprite()
        {
            CenterSprite(TRS.Local.Center);
        }

        // places the quad so that the pivot (0..1 of its size) stands at the sprite's position
        public void CenterSprite(Vector2 pivot)
        {
            Quad.T = Vector2.Zero - Quad.S * pivot;
        }
    }

    public class SpriteList : Node
    {
        /// <summary>
        /// texture_info is ignored here; in GameEngine2D a SpriteList draws all its child sprites
        /// from this one texture.
        /// </summary>
        public SpriteList(TextureInfo texture_info)
        {
        }
    }

    public class FontMap : IDisposable
    {
        /// <summary>
        /// font and texture_width are ignored, so no character texture is built, unlike
        /// GameEngine2D's FontMap.
        /// </summary>
        public FontMap(Font font, int texture_width)
        {
        }

        public void Dispose()
        {
        }
    }

    public class Label : Node
    {
        public string Text { get; set; }
        public Vector4 Color { get; set; }
        public FontMap FontMap { get; set; }
    }

    public static class Input2
    {
        public static readonly GamePad2 GamePad0 = new GamePad2();

        public class GamePad2
        {
            // the held directions, Up = +Y
            public Vector2 Dpad
            {
                get
                {
                    GamePadButtons held = GamePad.GetData(0).Buttons;
                    return new Vector2(Axis(held, GamePadButtons.Right, GamePadButtons.Left), Axis(held, GamePadButtons.Up, GamePadButtons.Down));
                }
            }

            private static float Axis(GamePadButtons held, GamePadButtons plus, GamePadButtons minus)
            {
                return ((held & plus) != 0 ? 1f : 0f) - ((held & minus) != 0 ? 1f : 0f);
            }
        }
    }
}

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
    public struct TRS
    {
        public Vector2 T;
        public Vector2 S;

        public static TRS Quad0_1 => new TRS { S = new Vector2(1, 1) };

        public static class Local
        {
            public static readonly Vector2 BottomLeft = new Vector2(0, 0);
            public static readonly Vector2 Center = new Vector2(0.5f, 0.5f);
        }
    }

    public static class Colors
    {
        public static readonly Vector4 Yellow = new Vector4(1, 1, 0, 1);
    }

    public class GraphicsContextAlpha
    {
        public GraphicsContext Context { get; }

        public GraphicsContextAlpha(GraphicsContext context)
        {
            Context = context;
        }
    }
}
