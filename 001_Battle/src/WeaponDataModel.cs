/*
 * Weapon record of base stats, growth and awakening rates and skill ids, plus GetJobIds, which
 * turns the job field into job ids through the user weapon controller's two job maps and the
 * cached job master data.
 */
using System.Linq;

public class WeaponDataModel
{
    public int id;
    public string name;
    public string name_kana;
    public string material_comment;
    public int event_;
    public int rarity;
    public int job;

    public int hp;
    public int atk;
    public int agi;

    public int hp_grow;
    public int atk_grow;
    public int agi_grow;

    public int hp_awakening_rate;
    public int atk_awakening_rate;
    public int agi_awakening_rate;

    public int main_weapon_skill_id;
    public int sub_weapon_skill_id;
    public int exchange_flag;

    public int normal_mws_value;
    public int awakening_mws_value;

    public int stack_id;

    /// <summary>
    /// A direct WeaponJobData match wins and yields one id; otherwise a WeaponJobCategoryData match
    /// yields every cached job whose job_category_id equals the mapped category. If neither
    /// matches, job 0 gives {0} and any other job gives an empty array, and each call builds a new
    /// array.
    /// </summary>
    public int[] GetJobIds()
    {
        UserWeaponDataController ctrl = Singleton<GameDataManager>.Instance.userWeaponData;
        if (ctrl.WeaponJobData.ContainsKey(job)) return new int[] { ctrl.WeaponJobData[job] };
        if (ctrl.WeaponJobCategoryData.ContainsKey(job))
        {
            return CacheManager.JobMasterData.Values.Where(x => x.job_category_id == ctrl.WeaponJobCategoryData[job]).Select(x => x.id).ToArray();
        }
        return job == 0 ? new int[] { 0 } : new int[0];
    }
}
