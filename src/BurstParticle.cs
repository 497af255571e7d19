/*
 * Animates one pooled UI particle. Init copies a ParticleSettings snapshot into the component and
 * resets its clock, position, scale and color. Each Update then moves the particle by its
 * velocity, bends that velocity by the gravity terms and fades its alpha. Once its lifetime has
 * passed, the object goes back to ColdwildPoolManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class BurstParticle : MonoBehaviour
{
    public Image image;
    float gravityY;
    float gravityX;
    float dy, dx;

    float fadeStartTime;
    float lifetime;
    float t;
    float scale;

    /// <summary>
    /// Plain data passed to Init: times are seconds since Init, and scale is applied to both x and
    /// y.
    /// </summary>
    public class ParticleSettings
    {
        public float dx;
        public float dy;
        public float gravityY;
        public float gravityX;
        public float fadeStartTime = 0;
        public float lifetime;
        public float scale;
        public Color color = Color.white;
    }

    public void Init(ParticleSettings settings)
    {
        dx = settings.dx;
        dy = settings.dy;
        gravityY = settings.gravityY;
        gravityX = settings.gravityX;
        scale = settings.scale;
        transform.localScale = new Vector3(scale, scale);

        fadeStartTime = settings.fadeStartTime;
        lifetime = settings.lifetime;
        // Resetting the clock here is what lets an object taken back from the pool start a fresh
        // burst.
        t = 0;

        (transform as RectTransform).anchoredPosition = Vector2.zero;
        SetColor(settings.color);
    }

    private void Update()
    {
        transform.Translate(dx * Time.deltaTime, dy * Time.deltaTime, 0);

        // Gravity is subtracted from velocity, so a positive gravityY slows upward motion and then
        // pulls the particle down.
        dy -= gravityY * Time.deltaTime;
        dx -= gravityX * Time.deltaTime;

        t += Time.deltaTime;
        if (t >= fadeStartTime)
        {
            // Alpha falls linearly from 1 at fadeStartTime to 0 at lifetime; with fadeStartTime 1
            // and lifetime 3, t = 2 gives 1 - 1/2 = 0.5.
            SetFade(1 - (t - fadeStartTime) / (lifetime - fadeStartTime));
        }

        if(t > lifetime)
        {
            ColdwildPoolManager.Return(gameObject);
        }
    }

    private void SetColor(Color color)
    {
        if(image != null)
        {
            image.color = color;
        }
    }

    private void SetFade(float fade)
    {
        if (image != null)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, fade);
        }
    }
}
