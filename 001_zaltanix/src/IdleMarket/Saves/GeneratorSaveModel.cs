/*
 * Saved state of one generator. The defaults give one gifted employee, a queue limit of four
 * people and neutral multipliers of 1.
 */
namespace Zaltanix.IdleMarket.Saves
{
    public class GeneratorSaveModel
    {
        public string id;
        public string templateId;
        public int level;
        public int productIndex;
        public int employeesBought;
        public int employeesGifted = 1;
        public int maxPeopleInQueue = 4;
        public int researchLevel;
        public double speedMultiplier = 1;
        public double costMultiplier = 1;
        public double productionMultiplier = 1;

        public float[] employeesTimeLeft;
    }
}
