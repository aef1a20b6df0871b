namespace Jalrobex.Interfaces
{
    public enum PyxisModels
    {
        Gen1_Rotator,
        V3
    }

    public enum ConnectionTypes
    {
        Simulator
    }
}
