/*
 * Controls the player character by turning mouse clicks and a held finger into per-frame movement,
 * digging, bombing and sliding. It also keeps the scrolling camera offsets in
 * Constants.DrawPositions in step with the player. Each frame, Update plays the fall sound, checks
 * the level-exit height, and ends a slide when the player falls or hangs. It then builds a
 * movement vector in DetectKeys, passes it to the inherited UpdatePosition with DoGravity as the
 * fallback, updates the sprite and collects chests. Every position change goes through the
 * Position setter, which also moves MapManager's map origin to the current offsets.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Utilities.Managers;
using Utilities.Sprites;
using LodeRunner.Helpers;
using Utilities.MapHandling;

namespace LodeRunner.Managers
{
    class PlayerManager : BaseCharacter
    {
        /// <summary>
        /// The single shared player, created when the class is first used.
        /// </summary>
        private static readonly PlayerManager _instance = new PlayerManager();

        /// <summary>
        /// Placing the player at a level start clears sliding and movement state and recomputes
        /// both camera offsets from the position itself rather than from a change in position.
        /// </summary>
        public Vector2 StartPosition
        {
            get { return _startPosition; }
            set
            {
                _sliding = false;
                _currentPosition = PlayerPositions.stopped;
                var newPosition = new Vector2(value.X, value.Y);
                _startPosition = newPosition;
                // A start point below the vertical limit scrolls the map up by the excess.
                // Otherwise yOffset is reset.
                if (newPosition.Y > Constants.DrawPositions.YMaxOFfset)
                {
                    // Example: with a limit of 300 and a start Y of 420, yOffset becomes -120, so
                    // the sprite is drawn at screen Y 300.
                    Constants.DrawPositions.yOffset = -((int)newPosition.Y - Constants.DrawPositions.YMaxOFfset);
                }
                else
                {
                    Constants.DrawPositions.yOffset = 0;
                }

                if (newPosition.X < Constants.DrawPositions.XMinOffset)
                {
                    // The excess on either side becomes the offset, so the view is pushed toward
                    // the player.
                    Constants.DrawPositions.xOffset = -((int)value.X - Constants.DrawPositions.XMinOffset);
                }
                else if (newPosition.X > Constants.DrawPositions.XMaxOffset)
                {
                    Constants.DrawPositions.xOffset = -((int)newPosition.X - Constants.DrawPositions.XMaxOffset);
                }
                else
                {
                    Constants.DrawPositions.xOffset = 0;
                }
                // _position is updated before Position is assigned, so the Position setter sees
                // zero movement and leaves the offsets just computed untouched. The assignment
                // only copies them into MapManager.Instance.Position.
                _position = newPosition;
                _playerSprite.Location = _position + new Vector2(Constants.DrawPositions.xOffset, Constants.DrawPositions.yOffset);
                Position = _position;
            }
        }

        /// <summary>
        /// Once the player is past a horizontal limit or below the vertical one, the camera offset
        /// changes by the same amount as the player moves. The sprite then stays put on screen and
        /// the map scrolls instead. The limits are tested against the old position, before
        /// _position changes.
        /// </summary>
        public override Vector2 Position
        {
            get
            {
                return _position;
            }
            set
            {
                if (Position.X < Constants.DrawPositions.XMinOffset || Position.X > Constants.DrawPositions.XMaxOffset)
                {
                    // Example: a player already right of XMaxOffset who moves 3 pixels right
                    // lowers xOffset by 3, so position plus offset, the sprite's screen X, stays
                    // the same.
                    Constants.DrawPositions.xOffset -= value.X - _position.X;
                }
                if (Position.Y > Constants.DrawPositions.YMaxOFfset)
                {
                    Constants.DrawPositions.yOffset += _position.Y - value.Y;
                }
                // The map is drawn at the camera offsets, so every player move re-anchors the map
                // origin.
                MapManager.Instance.Position = new Vector2(Constants.DrawPositions.xOffset, Constants.DrawPositions.yOffset);
                _position = value;
                _playerSprite.Location = _position + new Vector2(Constants.DrawPositions.xOffset, Constants.DrawPositions.yOffset);
            }
        }

        internal void DrawDead(SpriteBatch batch)
        {
            // Draws frame column 15 of the runner texture at the current sprite location, without
            // advancing the animation.
            batch.Draw(Constants.RunnerTexture, _playerSprite.Location, new Rectangle(15 * Constants.DrawPositions.TileWidth, 0, Constants.DrawPositions.TileWidth, Constants.DrawPositions.TileHeight), Color.White);
        }

        private Vector2 _startPosition;

        /// <summary>
        /// While this is true, DetectKeys drives motion on its own and only a click on the slide
        /// button ends it.
        /// </summary>
        private bool _sliding;

        public static PlayerManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Creates the sprite that both position setters write to, so it must run before
        /// StartPosition or Position is assigned. The first frame is column 10 of the runner
        /// texture, square at the tile width.
        /// </summary>
        internal void LoadContent(ContentManager contentManager)
        {
            int widht = Constants.DrawPositions.TileWidth;
            _playerSprite = new AnimatedSprite(_startPosition, Constants.RunnerTexture, new Rectangle(10 * widht, 0, widht, widht), new Vector2(0, 0));
            _playerSprite.FrameTime = 100;
            // Speed scales every per-frame displacement worked out in DetectKeys.
            Speed = 190;
        }

        internal void Update(GameTime gameTime)
        {
            if (InJump)
            {
                SoundManager.Instance.Fall();
            }
            // A Y above -30, past the top of the map, finishes the level through GameManager.
            if (Position.Y < -30)
            {
                GameManager.Instance.EndLevel();
            }
            if (_sliding)
            {
                // This test reads the state left from the previous frame, before it is reset
                // below. A slide cannot go on once the player falls, hangs or jumps.
                if (_currentPosition == PlayerPositions.falling || _currentPosition == PlayerPositions.hanging || InJump)
                {
                    _sliding = false;
                    _previousPosition = PlayerPositions.stopped;
                }
            }
            // Each frame's state starts as stopped, and later code in the frame can set it again
            // from this frame's input.
            _currentPosition = PlayerPositions.stopped;
            var directions = DetectKeys(gameTime.ElapsedGameTime.Milliseconds);
            // When UpdatePosition returns false, gravity is applied for this frame instead.
            if (!UpdatePosition(directions))
            {
                DoGravity(gameTime);
            }
            _playerSprite.Update(gameTime);
            // Chests are checked after movement, so the pickup uses this frame's position.
            CheckChest();
        }

        /// <summary>
        /// Setting the previous state to stopped lets a new slide start, because sliding may only
        /// begin from moving or stopped.
        /// </summary>
        protected override void HitWall()
        {
            _sliding = false;
            _previousPosition = PlayerPositions.stopped;
            _playerSprite.Stop();
        }

        private void CheckChest()
        {
            // Probes the tile 20 pixels in from the left edge, at the player's top edge.
            var currentTile = MapManager.Instance.GetTileXY((int)Position.X + 20, (int)Position.Y);
            if (currentTile.HasChest)
            {
                GameManager.Instance.CollectChest(currentTile);
            }
        }

        /// <summary>
        /// Returns this frame's displacement in pixels, with x from horizontal input and y from
        /// vertical input; negative y means up.
        /// </summary>
        private Vector2 DetectKeys(int millisecs)
        {
            double xspeed = 0;
            double yspeed = 0;
            if (_sliding)
            {
                // A click on the slide button ends the slide with no movement that frame. All
                // other input is ignored while sliding.
                if (InputManager.Instance.IsMouseLeftButtonClicked && InputManager.Instance.MouseInBounds(Constants.DrawPositions.BtnSlideRectangle))
                {
                    _sliding = false;
                    _currentPosition = PlayerPositions.stopped;
                }
                else if (_lastFacingLeft)
                {
                    // Sliding divides by 600 instead of 1000, about 1.67 times walking speed. At
                    // 16 ms and Speed 190 a slide step is about 5 pixels, against about 3 for
                    // walking.
                    xspeed = -millisecs * Speed / 600;
                }
                else
                {
                    xspeed = millisecs * Speed / 600;
                }
                return new Vector2((float)xspeed, (float)yspeed);
            }

            // The three buttons are tested independently, so one click triggers every action whose
            // rectangle contains the mouse.
            if (InputManager.Instance.IsMouseLeftButtonClicked)
            {
                if (InputManager.Instance.MouseInBounds(Constants.DrawPositions.BtnDigRectangle))
                {
                    // Digging returns 0, so the click itself adds no horizontal motion; finger
                    // input below can still set xspeed.
                    if (_lastFacingLeft)
                    {
                        xspeed = DoLeftDig();
                    }
                    else
                    {
                        xspeed = DoRightDig();
                    }
                }
                if (InputManager.Instance.MouseInBounds(Constants.DrawPositions.BtnBombRectangle))
                {
                    DoBomb();
                }
                if (InputManager.Instance.MouseInBounds(Constants.DrawPositions.BtnSlideRectangle))
                {
                    // A slide can only start from walking or standing, not from climbing, hanging
                    // or falling.
                    if (_previousPosition == PlayerPositions.moving || _previousPosition == PlayerPositions.stopped)
                    {
                        _sliding = true;
                    }
                }
            }
            if (InputManager.Instance.IsFingerHeld())
            {
                // The held finger's offset from the on-screen control's centre decides the
                // direction; a zero vector means no movement.
                var fromCenter = InputManager.Instance.GetFromCenterVector(Constants.DrawPositions.ControlPostition);
                bool goVertical = false;
                if (fromCenter.Length() > 0)
                {
                    // Vertical input wins only when it is strictly the larger component, so ties
                    // go horizontal.
                    if (Math.Abs(fromCenter.X) < Math.Abs(fromCenter.Y))
                    {
                        // Stairs probes use the player's horizontal centre; tileUp is the tile at
                        // the top edge.
                        var tileUp = MapManager.Instance.GetTileXY((int)Position.X + Width / 2, (int)Position.Y);
                        if (fromCenter.Y < 0)
                        {
                            // Climbing up is allowed when there are stairs at the top edge or 2
                            // pixels above the feet, so stairs at either the head or the feet
                            // allow it.
                            var tileDown = MapManager.Instance.GetTileXY((int)Position.X + Width / 2, (int)Position.Y + Height - 2);
                            if (tileUp.TileType == TileTypes.stairs || tileDown.TileType == TileTypes.stairs)
                            {
                                yspeed = -(millisecs * Speed / 1000);
                                goVertical = true;
                            }
                        }
                        else
                        {
                            var tileDown = MapManager.Instance.GetTileXY((int)Position.X + Width / 2, (int)Position.Y + Height);
                            // Moving down is allowed onto stairs just below the feet, on stairs at
                            // the head, or from a hanger at the head, which lets the player drop
                            // off it.
                            if (tileDown.TileType == TileTypes.stairs || tileUp.TileType == TileTypes.stairs || tileUp.TileType == TileTypes.hanger)
                            {
                                yspeed = millisecs * Speed / 1000;
                                goVertical = true;
                            }
                        }
                    }
                    // If vertical movement is refused, the same input moves the player sideways by
                    // the sign of X. With X exactly 0, as in a straight-down push away from
                    // stairs, the player walks right.
                    if (!goVertical)
                    {
                        if (fromCenter.X < 0)
                        {
                            _lastFacingLeft = true;
                            xspeed = -(millisecs * Speed / 1000);
                        }
                        else
                        {
                            _lastFacingLeft = false;
                            xspeed = (millisecs * Speed / 1000);
                        }
                    }
                }
            }
            return new Vector2((float)xspeed, (float)yspeed);
        }

        /// <summary>
        /// While sliding, a walkable tile 5 pixels below the feet at the player's left edge ends
        /// the slide before the usual horizontal check.
        /// </summary>
        protected override bool CheckXSpecific(int newPosX)
        {
            if (_sliding)
            {
                var currentTile = MapManager.Instance.GetTileXY((int)Position.X, (int)Position.Y + Height + 5);
                if (currentTile.Walkable)
                {
                    _sliding = false;
                }

            }
            return base.CheckXSpecific(newPosX);
        }

        private void DoBomb()
        {
            // Ground probe: the tile 5 pixels below the feet at the horizontal centre. Its row
            // minus one is the row the player stands in.
            var currentTile = MapManager.Instance.GetTileXY((int)Position.X + Width / 2, (int)Position.Y + Height + 5);
            var upTile = MapManager.Instance.GetTile(currentTile.RowNum - 1, currentTile.ColNum);
            // The bomb hits the player's own cell only when the ground is not empty and that cell
            // is not stairs. The ground tile must not be in row 0, since GetTile for row -1
            // throws.
            if (currentTile.TileType != TileTypes.empty && upTile.TileType != TileTypes.stairs)
            {
                GameManager.Instance.BombTile(upTile);
            }
        }

        /// <summary>
        /// Bombs the cell to the right in the player's row when the ground on that side is not
        /// empty and the cell is not stairs. It returns 0 in every case.
        /// </summary>
        private double DoRightBomb()
        {
            var currentTile = MapManager.Instance.GetTileXY((int)Position.X + Width / 2, (int)Position.Y + Height + 5);
            // The last column, NumCols - 1, has no right neighbour, so a player standing there
            // gets no action.
            if (currentTile.ColNum > MapManager.Instance.NumCols - 2)
            {
                return 0;
            }
            var rightTile = MapManager.Instance.GetTile(currentTile.RowNum, currentTile.ColNum + 1);
            var rightUpTile = MapManager.Instance.GetTile(currentTile.RowNum - 1, currentTile.ColNum + 1);
            if (rightTile.TileType != TileTypes.empty && rightUpTile.TileType != TileTypes.stairs)
            {
                GameManager.Instance.BombTile(rightUpTile);
            }
            return 0;
        }

        /// <summary>
        /// Mirror of DoRightBomb to the left; column 0 has no left neighbour.
        /// </summary>
        private double DoLeftBomb()
        {
            var currentTile = MapManager.Instance.GetTileXY((int)Position.X + Width / 2, (int)Position.Y + Height + 5);
            if (currentTile.ColNum < 1)
            {
                return 0;
            }
            var leftTile = MapManager.Instance.GetTile(currentTile.RowNum, currentTile.ColNum - 1);
            var leftUpTile = MapManager.Instance.GetTile(currentTile.RowNum - 1, currentTile.ColNum - 1);
            if (leftTile.TileType != TileTypes.empty && leftUpTile.TileType != TileTypes.stairs)
            {
                GameManager.Instance.BombTile(leftUpTile);
            }
            return 0;
        }

        /// <summary>
        /// Digs out the brick at the lower left. It must be solid, full and destroyable with no
        /// stairs above it, and the player must be standing on something solid or on stairs.
        /// </summary>
        private double DoLeftDig()
        {
            var currentTile = MapManager.Instance.GetTileXY((int)Position.X + Width / 2, (int)Position.Y + Height + 5);
            if (currentTile.ColNum < 1)
            {
                return 0;
            }
            var leftTile = MapManager.Instance.GetTile(currentTile.RowNum, currentTile.ColNum - 1);
            var leftUpTile = MapManager.Instance.GetTile(currentTile.RowNum - 1, currentTile.ColNum - 1);
            if (!leftTile.Walkable && leftTile.Destroyable && leftTile.Full && leftUpTile.TileType != TileTypes.stairs)
            {
                if (!currentTile.Walkable || currentTile.TileType == TileTypes.stairs)
                {
                    GameManager.Instance.BreakTile(leftTile);
                    // The player snaps to the left edge of their ground column, so column 4 with
                    // 45-pixel tiles gives X 180. This goes through the Position setter, so the
                    // camera follows.
                    Position = new Vector2(currentTile.ColNum * Constants.DrawPositions.TileWidth, Position.Y);
                    _lastFacingLeft = true;
                    SoundManager.Instance.Dig();
                }
            }
            return 0;
        }

        /// <summary>
        /// Same rules as DoLeftDig, mirrored to the right, with the last column excluded.
        /// </summary>
        private double DoRightDig()
        {
            var currentTile = MapManager.Instance.GetTileXY((int)Position.X + Width / 2, (int)Position.Y + Height + 5);
            if (currentTile.ColNum > MapManager.Instance.NumCols - 2)
            {
                return 0;
            }
            var rightTile = MapManager.Instance.GetTile(currentTile.RowNum, currentTile.ColNum + 1);
            var rightUpTile = MapManager.Instance.GetTile(currentTile.RowNum - 1, currentTile.ColNum + 1);
            if (!rightTile.Walkable && rightTile.Destroyable && rightTile.Full && rightUpTile.TileType != TileTypes.stairs)
            {
                if (!currentTile.Walkable || currentTile.TileType == TileTypes.stairs)
                {
                    GameManager.Instance.BreakTile(rightTile);
                    Position = new Vector2(currentTile.ColNum * Constants.DrawPositions.TileWidth, Position.Y);
                    _lastFacingLeft = false;
                    SoundManager.Instance.Dig();
                }
            }
            return 0;
        }

        internal void CheckDeath(TileClass tile)
        {
            // Uses the point at the horizontal centre, 10 pixels above the feet. The player dies
            // only when that point lies in the very tile object passed in.
            var heroTile = MapManager.Instance.GetTileXY((int)Position.X + Width / 2, (int)Position.Y + Height - 10);
            if (heroTile == tile)
            {
                GameManager.Instance.HeroDied();
            }
        }

        /// <summary>
        /// The slide animation starts only on entering the slide, so it is not restarted every
        /// frame. Sound is checked once the state for the frame is final.
        /// </summary>
        public override void CalculateAnimation()
        {
            if (_sliding)
            {
                if (_previousPosition != PlayerPositions.sliding)
                {
                    _playerSprite.Start(7, 8);
                }
                _currentPosition = PlayerPositions.sliding;
            }
            else
            {
                base.CalculateAnimation();
            }
            CheckSound();

        }

        private void CheckSound()
        {
            // Sound changes only when the state differs from the previous one. All sound stops,
            // then the slide, climb or walk sound plays; any other state stays silent.
            if (_currentPosition != _previousPosition)
            {
                SoundManager.Instance.Stop();
                if (_sliding)
                {
                    SoundManager.Instance.Slide();
                }
                else if (_currentPosition == PlayerPositions.climbing || _currentPosition == PlayerPositions.hanging)
                {
                    SoundManager.Instance.PlayClimb();
                }
                else if (_currentPosition == PlayerPositions.moving)
                {
                    SoundManager.Instance.Walk();
                }
            }
        }

        /// <summary>
        /// Clears both camera offsets. MapManager.Position keeps its old value until the next
        /// Position assignment.
        /// </summary>
        internal void Reset()
        {
            Constants.DrawPositions.xOffset = 0;
            Constants.DrawPositions.yOffset = 0;
            _playerSprite.Stop(12);
        }
    }
}
