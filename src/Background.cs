/*
 * Sprite for the backdrop: the copy constructor goes through the base one so Clone returns a
 * Background, and Update does nothing because nothing on it moves.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ElementalStorm
{
    public class Background : Sprite
    {
        // Constructors
        public Background()
	        : base()
        {
        }
        // Copy constructor
        protected Background(Background background)
            : base(background)
        {
        }

        // Clone
        public override Object Clone()
        {
            return new Background(this);
        }

         // Overloaded update
        public override void Update()
        {
            // Nothing to animate in background;
        }
    }
}
