// Expands studio levels (16-235) to full range (0-255).
uniform sampler2D tex;
void main()
{
    vec4 c = texture2D(tex, gl_TexCoord[0].st);
    gl_FragColor = vec4(clamp((c.rgb - 16.0 / 255.0) * (255.0 / 219.0), 0.0, 1.0), c.a);
}
