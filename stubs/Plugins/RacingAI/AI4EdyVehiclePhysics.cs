// Stand-in for the racing-AI add-on's AI4EdyVehiclePhysics: marks a car the AI drives; no driving here.
using UnityEngine;

public class AI4EdyVehiclePhysics : MonoBehaviour
{
}
