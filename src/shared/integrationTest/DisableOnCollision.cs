/*
 * Deactivates its object on the first contact Unity reports of any kind: a particle collision, a
 * 3D or 2D trigger entry, or a 3D or 2D collision. This switches off the whole GameObject, not
 * just the component.
 */
using UnityEngine;

namespace shared.integrationTest
{
    public class DisableOnCollision : MonoBehaviour
    {
        public void OnParticleCollision(GameObject other)
        {
            this.gameObject.SetActive(false);

        }
        public void OnTriggerEnter(Collider other)
        {
            this.gameObject.SetActive(false);
        }
        public void OnCollisionEnter(Collision other)
        {
            this.gameObject.SetActive(false);
        }
        public void OnCollisionEnter2D(Collision2D collision)
        {
            this.gameObject.SetActive(false);
        }
        public void OnTriggerEnter2D(Collider2D collision)
        {
            this.gameObject.SetActive(false);
        }

    }
}
