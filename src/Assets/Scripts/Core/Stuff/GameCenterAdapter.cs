/*
 * Declares three sender-plus-arguments delegate types, each bound to its own event argument class.
 */
using UnityEngine;

public delegate void CreateAchievementEventHandler(object sender, CreateAchievementEventArgs e);
public delegate void GetAchievementsEventHandler(object sender, GetAchievementsEventArgs e);
public delegate void BooleanEventHandler(object sender, BooleanEventArgs e);
