/*
 * Smooths a remote player's body toward the position and velocity received over the network.
 * Update adds up the time since the last packet. SetData snaps the body to the current
 * interpolated point and stores the new target. GetPosition runs a Hermite curve from the body's
 * present state to that target, weighted by elapsed time over Frequency.
 */
using Microsoft.Xna.Framework;
using RalvaVel.GameObjects.Players;

namespace RalvaVel.Core.Network
{
    public class NetworkPrediction
    {
        BasePlayer m_Owner;

        Vector2 TargetPosition;
        Vector2 TargetVelocity;

        float TimeElapsed;
        float Frequency;

        bool isLocal;
        float Age;

        public NetworkPrediction(BasePlayer owner, float frequency)
        {
            m_Owner = owner;
            Frequency = frequency;
            TargetPosition = Vector2.Zero;
            TargetVelocity = Vector2.Zero;
        }

        public void Update(float timeElapsed)
        {
            TimeElapsed += timeElapsed;
        }

        public void SetData(Vector2 targetPosition, Vector2 targetVelocity)
        {
            if (m_Owner.isLocal) //The local player is the only one required to send data
                return;

            //Snap
            //Calculate for discrepencies
            m_Owner.CurrentClass.theBody.Position = GetPosition();
            // The velocity comes from the previous target, because the target fields are replaced
            // only below; the snap therefore finishes the old segment.
            m_Owner.CurrentClass.theBody.LinearVelocity = TargetVelocity;

            //Reset counters
            TimeElapsed = 0f;
            TargetPosition = targetPosition;
            TargetVelocity = targetVelocity;
        }

        public Vector2 GetPosition()
        {
            // Age is the fraction of the interval that has passed, e.g. 0.05 s over a Frequency of
            // 0.1 gives 0.5. It is not clamped, so past 1 the curve extends beyond the target.
            Age = TimeElapsed / Frequency;
            return Vector2.Hermite(m_Owner.CurrentClass.theBody.Position,
                                   m_Owner.CurrentClass.theBody.LinearVelocity,
                                   TargetPosition,
                                   TargetVelocity,
                                   Age);
        }
    }
}
