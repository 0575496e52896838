using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The vehicles of an army or of a base's defence; each fires at enemy armies within its range once
/// reloaded. Until Init it has no side: it never fires and is never hit.
/// </summary>
public sealed class Army : MonoBehaviour
{
    [SerializeField]
    private List<Vehicle> vehicles = new List<Vehicle>();

    [SerializeField]
    private MeshRenderer[] renderers;

    [SerializeField]
    private float radius = 0.5f;

    [SerializeField]
    private TextEffectController textEffects;

    private int factionId = -1;

    public int Lives => vehicles.Sum(vehicle => vehicle.Lives);
    public float FireRange => vehicles.Select(vehicle => vehicle.Blueprint.FireRange).DefaultIfEmpty(0f).Max();
    public float Radius => radius;

    public void Init(int newFactionId, Color color)
    {
        factionId = newFactionId;
        foreach (var renderer in renderers)
        {
            renderer.material.color = color;
        }
    }

    public void AddUnit(Vehicle vehicle)
    {
        vehicles.Add(vehicle);
    }

    public void SetAngle(float angle)
    {
        transform.eulerAngles = new Vector3(0, angle, 0);
    }

    private void Update()
    {
        if (factionId < 0)
        {
            return;
        }

        foreach (var vehicle in vehicles)
        {
            vehicle.Reload -= Time.deltaTime;
            if (vehicle.Reload > 0f)
            {
                continue;
            }

            var target = FindObjectsOfType<Army>().FirstOrDefault(army => army.factionId >= 0 && army.factionId != factionId
                && Vector3.Distance(army.transform.position, transform.position) <= vehicle.Blueprint.FireRange);
            if (target != null)
            {
                vehicle.Reload = vehicle.Blueprint.ReloadTime;
                target.Hit(vehicle.Blueprint.Damage);
            }
        }
    }

    /// <summary>
    /// The damage goes to the first vehicle first; the army's object is destroyed with its last
    /// vehicle.
    /// </summary>
    private void Hit(int damage)
    {
        textEffects.Show("-" + damage, transform.position);
        while (damage > 0 && vehicles.Count > 0)
        {
            var loss = Mathf.Min(damage, vehicles[0].Lives);
            vehicles[0].Lives -= loss;
            damage -= loss;
            if (vehicles[0].Lives <= 0)
            {
                vehicles.RemoveAt(0);
            }
        }

        if (vehicles.Count == 0)
        {
            Destroy(gameObject);
        }
    }
}
