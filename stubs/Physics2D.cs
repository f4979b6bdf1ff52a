/*
 * Stands in for Unity's 2D physics and sprite rendering, as plain as the game needs: bodies fall
 * with gravity and move by their velocity, a floor at y = 0 stops them, and circle triggers report
 * a body that comes to overlap them. SpriteRenderer only keeps its colour.
 */
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        internal bool onFloor;
        internal readonly HashSet<Collider2D> overlapping = new HashSet<Collider2D>();

        /// <summary>
        /// Unity's default force mode on a body of mass 1: the force acts for one fixed step of 0.02 s.
        /// </summary>
        public void AddForce(Vector2 force)
        {
            velocity.x += force.x * Physics2D.FIXED_STEP;
            velocity.y += force.y * Physics2D.FIXED_STEP;
        }
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    /// <summary>
    /// Sent with OnCollisionEnter2D when a body touches the floor; the game reads none of it.
    /// </summary>
    public class Collision2D
    {
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1f, 1f, 1f);
    }

    public static class Physics2D
    {
        public const float FIXED_STEP = 0.02f;
        public const float GRAVITY = -9.81f;

        internal static void Step(List<GameObject> objects, float deltaTime)
        {
            List<Rigidbody2D> bodies = objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null).ToList();
            List<CircleCollider2D> triggers = objects.Select(o => o.GetComponent<CircleCollider2D>()).Where(c => c != null && c.isTrigger).ToList();
            foreach (Rigidbody2D body in bodies)
            {
                body.velocity.y += GRAVITY * deltaTime;
                Vector3 position = body.transform.position;
                position.x += body.velocity.x * deltaTime;
                position.y += body.velocity.y * deltaTime;

                bool touchesFloor = position.y <= 0f;
                if (touchesFloor)
                {
                    position.y = 0f;
                    body.velocity.y = 0f;
                }
                body.transform.position = position;
                bool contactBegins = touchesFloor && !body.onFloor;
                body.onFloor = touchesFloor;
                if (contactBegins)
                {
                    Host.Send(body.gameObject, "OnCollisionEnter2D", new Collision2D());
                }

                CircleCollider2D own = body.GetComponent<CircleCollider2D>();
                foreach (CircleCollider2D trigger in triggers.Where(t => own != null && t != own))
                {
                    if (!Overlap(body, own, trigger))
                    {
                        body.overlapping.Remove(trigger);
                    }
                    else if (body.overlapping.Add(trigger))
                    {
                        Host.Send(body.gameObject, "OnTriggerEnter2D", trigger);
                        Host.Send(trigger.gameObject, "OnTriggerEnter2D", own);
                    }
                }
            }
        }

        private static bool Overlap(Rigidbody2D body, CircleCollider2D own, CircleCollider2D trigger)
        {
            Vector3 a = body.transform.position;
            Vector3 b = trigger.transform.position;
            float reach = own.radius + trigger.radius;
            return body.gameObject.activeInHierarchy && trigger.gameObject.activeInHierarchy
                && (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) < reach * reach;
        }
    }
}
