namespace Stubs { class Placeholder {} }
