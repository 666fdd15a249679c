/*
 * Empty Start and Update; all behaviour comes from BaseStatusAilment.
 */
namespace Battle
{
    public class GradeUpFreeze : BaseStatusAilment
    {
        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
