/*
 * Marks a body model's hairstyle and parts for SetHuman to recolor.
 */
using UnityEngine;

public class ModelSetter : MonoBehaviour
{
    public enum ModelType { Afro, Brushup, Standard, Hat };

    public ModelType modelType;
    public GameObject body;
    public GameObject headTop;
}
