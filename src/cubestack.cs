/// <summary>
/// Public string constants naming twelve achievement identifiers and one leaderboard identifier,
/// with no other members. Each is const, so its value is embedded into calling code at compile
/// time. A changed value therefore reaches other assemblies only after they are recompiled.
/// </summary>
public static class cubestack
{
 public const string achievement_champion="ACHIEVEMENT_CHAMPION_ID";
 public const string achievement_jollier="ACHIEVEMENT_JOLLIER_ID";
 public const string achievement_athlete="ACHIEVEMENT_ATHLETE_ID";
 public const string achievement_first_stuck="ACHIEVEMENT_FIRST_STUCK_ID";
 public const string achievement_longranger="ACHIEVEMENT_LONGRANGER_ID";
 public const string achievement_illusionist="ACHIEVEMENT_ILLUSIONIST_ID";
 public const string achievement_hiker="ACHIEVEMENT_HIKER_ID";
 public const string leaderboard_cube__stack_em_up="LEADERBOARD_CUBE_STACK_EM_UP_ID";
 public const string achievement_circus_actor="ACHIEVEMENT_CIRCUS_ACTOR_ID";
 public const string achievement_digger="ACHIEVEMENT_DIGGER_ID";
 public const string achievement_equilibrist="ACHIEVEMENT_EQUILIBRIST_ID";
 public const string achievement_lucky="ACHIEVEMENT_LUCKY_ID";
 public const string achievement_skyscraper="ACHIEVEMENT_SKYSCRAPER_ID";
}
