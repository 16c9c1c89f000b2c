using UnityEngine;

//Map stage checkpoint: once the game is finished, pressing it moves the garage to its stage and car
public class StageCheckpoint : MonoBehaviour
{
    public int level;
    public int section;
    public int car;
    public GarageController garageController;

    public void OnClick()
    {
        garageController.SetGarageLevelsAndCar(level, section, car, transform.position);
    }
}
