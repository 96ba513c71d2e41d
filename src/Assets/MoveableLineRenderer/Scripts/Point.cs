/*
 * Stores a world position with the game time it was created, so its age can be read later.
 */
using UnityEngine;

namespace Assets.MoveableLineRenderer.Scripts
{
    internal sealed class Point
    {
        public UnityEngine.Vector3 Position;
        private readonly float _timeCreated;

        public Point(Vector3 position)
        {
            Position = position;
            _timeCreated = Time.time;
        }

        public float TimeAlive
        {
            // Uses Time.time, so pausing or scaling game time changes the age.
            get { return Time.time - _timeCreated; }
        }
    }
}
