/*
 * Asset holding the list of AudioEvent entries, edited as a ScriptableObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioEventsData : ScriptableObject
{
  public List<AudioEvent> items;
}
