/*
 * Declares OperationalDataMeasurementResponse as a class with no members.
 */
namespace VelteVel.APIResponses
{
    class OperationalDataMeasurementResponse
    {
    }
}
