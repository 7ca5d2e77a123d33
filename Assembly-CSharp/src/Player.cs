using UnityEngine;
using Fusion;

public class Player : NetworkBehaviour
{
    public int score;
    public float hp = 100;
    public bool gameStarted;
    // The vehicle's name, empty on foot
    public string inAVehicle = "";
    // True in the frame the player leaves a vehicle
    public bool wasInACar;
    public bool cameraRotationLocked;

    Item vehicle;
    byte seat;

    public override void Spawned()
    {
        if (Object.HasInputAuthority)
            CommonVars.ourPlayer = this;
    }

    void Update()
    {
        wasInACar = false;

        // The use key leaves the vehicle
        if (Object.HasInputAuthority && vehicle && CommonVars.inputManager.use)
            EnterOrExitVehicle(false, vehicle, seat);
    }

    public void SetCameraRotationLockState(bool locked)
    {
        cameraRotationLocked = locked;
    }

    public void AddChips(int amount)
    {
        score += amount;
    }

    public void TeleportTo(Vector3 position, Quaternion rotation)
    {
        transform.SetPositionAndRotation(position, rotation);
    }

    /// <summary>
    /// Seat 0 is the driver's. The player sits as the seat's child, which marks the seat taken.
    /// </summary>
    public void EnterOrExitVehicle(bool enter, Item vehicle, byte seat)
    {
        this.vehicle = enter ? vehicle : null;
        this.seat = seat;
        if (seat == 0)
            vehicle.hasADriver = enter;

        inAVehicle = enter ? vehicle.name : "";
        wasInACar = !enter;
        transform.parent = enter ? vehicle.seats[seat] : null;
        if (enter)
            transform.localPosition = Vector3.zero;
    }
}
