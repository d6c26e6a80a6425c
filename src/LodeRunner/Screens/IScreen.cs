/*
 * Defines a screen's contract: activation, per-frame update and draw, content loading through a
 * given ContentManager, a transition-finished event and a redraw flag. ScreenStates names
 * lifecycle stages.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace LodeRunner.Screens
{
    public enum ScreenStates { Inactive, Active, Activating, Deactivating, Overlay }
    interface IScreen
    {
        void Activate();
        void Deactivate();
        void Update(GameTime gm);
        void Draw(SpriteBatch batch);
        void LoadContent(ContentManager cm);
        void UnloadContent(ContentManager cm);
        event EventHandler<ScreenTransitionedEventArgs> TransitionFinished;
        bool NeedsRedraw { get; }
    }
}
