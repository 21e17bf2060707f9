namespace StubsPlaceholder { class X {} }
