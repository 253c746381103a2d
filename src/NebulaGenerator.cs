using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A layer of nebula clouds behind the stars, on the world-space canvas it sits on. Where the
/// clouds lie, how large, turned and tinted they are comes from the seed alone, so the same game
/// shows the same nebulae on every load. Plays its particle system once the clouds are placed.
/// </summary>
internal class NebulaGenerator : ExtendedBehaviour
{
    private static readonly Color[] Tints =
    {
        new Color(0.3f, 0.4f, 1f),
        new Color(0.6f, 0.3f, 0.9f),
        new Color(0.9f, 0.3f, 0.4f),
        new Color(0.2f, 0.8f, 0.8f),
    };

    [Header("Parameters")]
    [Tooltip("Number of nebula clouds in this layer")]
    public int NebulaCount;

    [Tooltip("Clouds are centred at most this far from the middle of the map, on each axis")]
    public float Spread;

    [Tooltip("Smallest cloud width, in world units")]
    public float MinSize;

    [Tooltip("Largest cloud width, in world units")]
    public float MaxSize;

    [Tooltip("How far behind the stars (at z = 0) the layer lies")]
    public float Depth;

    public void InitializeNebulaGenerator(int seed)
    {
        // The order of the calls to random must stay fixed, or a saved game's nebulae move.
        System.Random random = new System.Random(seed);

        for (int i = 0; i < NebulaCount; i++)
        {
            Image cloud = UIFactory.CreateWithComponent<Image>("Nebula " + (i + 1), gameObject);
            float x = Next(random, -Spread, Spread);
            float y = Next(random, -Spread, Spread);
            float size = Next(random, MinSize, MaxSize);
            float turn = Next(random, 0f, 360f);
            Color tint = Tints[random.Next(Tints.Length)].SetAlpha(Next(random, 0.2f, 0.45f));

            cloud.SetConcise(tint, MainManager.ResourceManager.GetImage("nebula"));
            cloud.raycastTarget = false;
            cloud.gameObject.SetSize(size, size);
            cloud.transform.localPosition = new Vector3(x, y, Depth);
            cloud.transform.localEulerAngles = new Vector3(0f, 0f, turn);
        }

        ParticleSystem particles = GetComponent<ParticleSystem>();
        if (particles != null)
        {
            particles.Play();
        }
    }

    private static float Next(System.Random random, float min, float max)
    {
        return min + (float)random.NextDouble() * (max - min);
    }
}
