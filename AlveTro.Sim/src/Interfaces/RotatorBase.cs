namespace Jalrobex.Interfaces
{
    /// <summary>
    /// Sky position on top of the mechanical one: Position is MechanicalPosition plus Offset, both
    /// wrapped into 0..360; Sync sets the Offset, MoveAbsolute moves mechanically less the Offset.
    /// </summary>
    public abstract class RotatorBase
    {
        public abstract float Offset { get; set; }

        public abstract float MechanicalPosition { get; }

        public abstract void MoveMechanical(float position);

        public float Position => Wrap(MechanicalPosition + Offset);

        public void MoveAbsolute(float position)
        {
            MoveMechanical(Wrap(position - Offset));
        }

        public void Sync(float position)
        {
            Offset = position - MechanicalPosition;
        }

        protected static float Wrap(float degrees)
        {
            return ((degrees % 360f) + 360f) % 360f;
        }
    }
}
