public interface IDamagable {
    void Damage(float amount);
}
