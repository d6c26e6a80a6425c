/*
 * Declares one Clone method that returns an untyped object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Utilities.Sprites
{
    interface ICloneable
    {
        object Clone();
    }
}
