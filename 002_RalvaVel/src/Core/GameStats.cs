/*
 * Loads tuning values from the XML/GameStats content asset and exposes them as read-only
 * properties: movement forces, physics constants, speed limits, weapon timing, healing, and honey
 * and bee effects. The constructor loads the asset once through the game's content manager and
 * copies each value into a private field. The getters only return those copies, so no code outside
 * the class can change a value after construction. Globals.g.Game and its Content must already
 * exist when an instance is created, because the constructor reads them without any check.
 */
using Microsoft.Xna.Framework.Content;
using XMLreader;

namespace RalvaVel.Core
{
    public class GameStats
    {
        /// <summary>
        /// Keeps the loaded asset object; the properties read the copied fields below, not this
        /// reference.
        /// </summary>
        xmlBase BaseValues;

        #region Properties
        /// <summary>
        /// Backing fields, each written once in the constructor and nowhere else in this class, so
        /// they keep the values the asset held at load time.
        /// </summary>
        int m_MoveForce,
            m_JumpForce,
            m_WalkStopForce,
            m_JumpStopForce,
            m_TurnForce,
            m_Mass;
        float m_Friction;
        int m_LinearDragCoefficient;
        float m_RestitutionCoefficient;
        int m_Gravity,
            m_MaxSpeedX,
            m_MaxSpeedY,
            m_Health,
            m_Ammo;
        float m_FireRate,
              m_SecondaryFireRate,
              m_Reload,
              m_HealingRate;
        int m_HealingAmount;
        float m_HealingDistance,
              m_HoneyDuration,
              m_HoneyModifier,
              m_BeeDuration,
              m_BeeDurationHoney,
              m_BeeDamageRate;
        int m_BeeDamage,
            m_BeeDamageHoney;
        float m_InvurnableDuration;

        /// <summary>
        /// Getter-only properties: callers can read every tuning value but have no setter to change
        /// it.
        /// </summary>
        public int MoveForce { get { return m_MoveForce; } }
        public int JumpForce { get { return m_JumpForce; } }
        public int WalkStopForce { get { return m_WalkStopForce; } }
        public int JumpStopForce { get { return m_JumpStopForce; } }
        public int TurnForce { get { return m_TurnForce; } }
        public int Mass { get { return m_Mass; } }
        public float Friction { get { return m_Friction; } }
        public int LinearDragCoefficient { get { return m_LinearDragCoefficient; } }
        public float RestitutionCoefficient { get { return m_RestitutionCoefficient; } }
        public int Gravity { get { return m_Gravity; } }
        public int MaxSpeedX { get { return m_MaxSpeedX; } }
        public int MaxSpeedY { get { return m_MaxSpeedY; } }
        public int Health { get { return m_Health; } }
        public int Ammo { get { return m_Ammo; } }
        public float FireRate { get { return m_FireRate; } }
        public float SecondaryFireRate { get { return m_SecondaryFireRate; } }
        public float Reload { get { return m_Reload; } }
        public float HealingRate { get { return m_HealingRate; } }
        public int HealingAmount { get { return m_HealingAmount; } }
        public float HealingDistance { get { return m_HealingDistance; } }
        public float HoneyDuration { get { return m_HoneyDuration; } }
        public float HoneyModifier { get { return m_HoneyModifier; } }
        public float BeeDuration { get { return m_BeeDuration; } }
        public float BeeDurationHoney { get { return m_BeeDurationHoney; } }
        public float BeeDamageRate { get { return m_BeeDamageRate; } }
        public int BeeDamage { get { return m_BeeDamage; } }
        public int BeeDamageHoney { get { return m_BeeDamageHoney; } }
        public float InvurnableDuration { get { return m_InvurnableDuration; } }
        #endregion

        /// <summary>
        /// Every field is filled from the asset here; a field added to the class keeps its default
        /// of 0 or 0f unless a matching copy line is added below.
        /// </summary>
        public GameStats()
        {
            // ContentManager.Load caches assets by name, so later GameStats instances reuse the
            // already loaded xmlBase object instead of reading the asset again.
            BaseValues = Globals.g.Game.Content.Load<xmlBase>("XML/GameStats");
            m_Ammo = BaseValues.Ammo;
            m_BeeDamage = BaseValues.BeeDamage;
            m_BeeDamageHoney = BaseValues.BeeDamageHoney;
            m_BeeDamageRate = BaseValues.BeeDamageRate;
            m_BeeDuration = BaseValues.BeeDuration;
            m_BeeDurationHoney = BaseValues.BeeDurationHoney;
            m_FireRate = BaseValues.FireRate;
            m_Friction = BaseValues.Friction;
            m_Gravity = BaseValues.Gravity;
            m_HealingAmount = BaseValues.HealingAmount;
            m_HealingDistance = BaseValues.HealingDistance;
            m_HealingRate = BaseValues.HealingRate;
            m_Health = BaseValues.Health;
            m_HoneyDuration = BaseValues.HoneyDuration;
            m_HoneyModifier = BaseValues.HoneyModifier;
            m_JumpForce = BaseValues.JumpForce;
            m_JumpStopForce = BaseValues.JumpStopForce;
            m_LinearDragCoefficient = BaseValues.LinearDragCoefficient;
            m_Mass = BaseValues.Mass;
            m_MaxSpeedX = BaseValues.MaxSpeedX;
            m_MaxSpeedY = BaseValues.MaxSpeedY;
            m_MoveForce = BaseValues.MoveForce;
            m_Reload = BaseValues.Reload;
            m_RestitutionCoefficient = BaseValues.RestitutionCoefficient;
            m_SecondaryFireRate = BaseValues.SecondaryFireRate;
            m_TurnForce = BaseValues.TurnForce;
            m_WalkStopForce = BaseValues.WalkStopForce;
            m_InvurnableDuration = BaseValues.InvurnableDuration;
        }
    }
}
