using UnityEngine;

// type argument of the data classes (X<Template> where Template : MonoBehaviour)
public class Template : MonoBehaviour {}
