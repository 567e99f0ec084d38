// BelviniaManager: the facade between the tournament screens and the game's server (Belvinia)
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BelviniaManager : Singleton<BelviniaManager>
{
}
