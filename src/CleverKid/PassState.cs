/*
 * Names the three play stages that a DistrictState's passState field can hold.
 */
namespace CleverKid
{
    public enum PassState { NotPass, Current, Pass }
}
